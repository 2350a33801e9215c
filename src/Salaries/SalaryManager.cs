/*
 * Computes salary totals from pay items and generates per-tenant salary serial numbers.
 * UpdateSalaryAmountAsync sums a salary's pay items, using each item's pay structure unit to
 * decide sign and inclusion. It then saves the totals on the salary and publishes a
 * SalaryAmountChangedEto carrying them. GetNewSerialNumber builds a year-month prefixed number
 * from the most recently created salary and calls IsExistingSerialNumber until it finds an unused
 * one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;
using Volo.Abp.Domain.Services;
using Zaltavan.Core;

namespace Zaltavan.School.Salaries
{
    public class SalaryManager : DomainService, ISalaryManager
    {
        private readonly ISalaryRepository _salaryRepository;
        private readonly IPayItemRepository _payItemRepository;
        private readonly IPayStructurePayUnitRepository _payStructurePayUnitRepository;
        private readonly IDistributedEventBus _distributedEventBus;

        public SalaryManager(
            ISalaryRepository salaryRepository,
            IPayItemRepository payItemRepository,
            IPayStructurePayUnitRepository payStructurePayUnitRepository,
            IDistributedEventBus distributedEventBus)
        {
            _salaryRepository = salaryRepository;
            _payItemRepository = payItemRepository;
            _payStructurePayUnitRepository = payStructurePayUnitRepository;
            _distributedEventBus = distributedEventBus;
        }

        [UnitOfWork]
        public virtual async Task UpdateSalaryAmountAsync(
            Guid? tenantId, Guid? salaryId, Guid? payStructureId)
        {
            using (CurrentTenant.Change(tenantId))
            {
                // Both ids must have values; if either is null, nothing is read, saved or
                // published.
                if (salaryId.HasValue && payStructureId.HasValue)
                {
                    decimal salaryActualPaid = new decimal();
                    decimal salaryAbsolutePaid = new decimal();

                    var payItemQueryable = await _payItemRepository.GetQueryableAsync();

                    payItemQueryable = payItemQueryable
                        .Where(pi => pi.SalaryId == salaryId);

                    var payItemList = await AsyncExecuter.ToListAsync(payItemQueryable);

                    foreach (var pi in payItemList)
                    {
                        if (pi.PayStructurePayUnitId.HasValue)
                        {
                            var psu = await _payStructurePayUnitRepository
                                .GetAsync(pi.PayStructurePayUnitId.Value);

                            // Unit-linked items first add the absolute amount to both totals.
                            // NotIncludedInTotal then cancels that, and IsDeduction subtracts it
                            // again from the actual total only. For example, a 100 deduction
                            // counts 100 toward SalaryBeforeTax and 0 toward ActualPaid, while a
                            // 100 deduction not included in the total counts 0 and -100.
                            salaryAbsolutePaid += Math.Abs(pi.ActualPaid);
                            salaryActualPaid += Math.Abs(pi.ActualPaid);

                            if (psu.NotIncludedInTotal)
                            {
                                salaryAbsolutePaid += -Math.Abs(pi.ActualPaid);
                                salaryActualPaid += -Math.Abs(pi.ActualPaid);
                            }

                            if (psu.IsDeduction)
                            {
                                // The item's Due and ActualPaid are set to negative values on the
                                // loaded item. The following -Math.Abs therefore gives the same
                                // amount whatever sign the item had before.
                                pi.Due = -Math.Abs(pi.Due);
                                pi.ActualPaid = -Math.Abs(pi.ActualPaid);

                                var deductionActualPaid = -Math.Abs(pi.ActualPaid);
                                salaryActualPaid += deductionActualPaid;
                            }
                        }
                        else
                        {
                            // Items without a pay structure unit count with their stored sign in
                            // both totals.
                            salaryAbsolutePaid += pi.ActualPaid;
                            salaryActualPaid += pi.ActualPaid;
                        }
                    }

                    // SalaryBeforeTax receives the absolute total and ActualPaid the net total.
                    // With autoSave they are written before the event is published.
                    var salary = await _salaryRepository.GetAsync(salaryId.Value);
                    salary.SalaryBeforeTax = salaryAbsolutePaid;
                    salary.ActualPaid = salaryActualPaid;

                    await _salaryRepository.UpdateAsync(salary, autoSave: true);

                    // Null staff or pay structure ids on the salary are sent as Guid.Empty.
                    await _distributedEventBus.PublishAsync(new SalaryAmountChangedEto
                    {
                        TenantId = salary.TenantId,
                        StaffId = salary.StaffId ?? Guid.Empty,
                        PayStructureId = salary.PayStructureId ?? Guid.Empty,
                        SalaryId = salary.Id,
                        SalaryDate = salary.SalaryDate,
                        SalaryPaidTime = salary.Date,
                        SalaryBeforeTax = salary.SalaryBeforeTax,
                        ActualPaid = salary.ActualPaid,
                        PlannedCost = salary.PlannedCost
                    });
                }
            }
        }

        [UnitOfWork]
        public virtual async Task<string> GetNewSerialNumber(Guid? tenantId)
        {
            using (CurrentTenant.Change(tenantId))
            {
                var newSN = string.Empty;

                string categoryCode = string.Empty;
                // The prefix is the current year and month from Clock. categoryCode is empty, so
                // the prefix is just that date part.
                var datePrefix = CommonHelper.FillZero(Clock.Now.Year, 4) +
                    CommonHelper.FillZero(Clock.Now.Month, 2);
                var snPrefix = categoryCode + datePrefix;

                var salaryQueryable = await _salaryRepository.GetQueryableAsync();

                // The starting point is the most recently created salary, not the one with the
                // highest serial number.
                salaryQueryable = salaryQueryable
                    .OrderByDescending(x => x.CreationTime);

                var lastSalary = await AsyncExecuter.FirstOrDefaultAsync(salaryQueryable);

                if (lastSalary is not null)
                {
                    var lastSerialNumber = lastSalary.SerialNumber;
                    if (!string.IsNullOrEmpty(lastSerialNumber))
                    {
                        // The last four characters are parsed as the running number, and the first
                        // six are compared with the current prefix. A serial shorter than six
                        // characters, or one whose tail is not digits, makes Substring or
                        // int.Parse throw. With the same prefix and a tail of 0007 the candidate
                        // becomes 0008, while a different prefix restarts at 0001.
                        var lastNumber = int.Parse(lastSerialNumber.Substring(lastSerialNumber.Length - 4, 4));
                        var lastNumberPrefix = lastSerialNumber.Substring(categoryCode.Length, 6);

                        if (lastNumberPrefix != datePrefix)
                        {
                            lastNumber = 0;
                        }

                        newSN = snPrefix + CommonHelper.FillZero((lastNumber + 1), 4);

                        // Each taken candidate advances by one until IsExistingSerialNumber
                        // reports it free; for example, a taken 0008 gives 0009.
                        while (await IsExistingSerialNumber(tenantId, newSN))
                        {
                            lastNumber += 1;
                            newSN = snPrefix + CommonHelper.FillZero((lastNumber + 1), 4);
                        }
                    }
                    else
                    {
                        // An empty serial on the latest salary, like having no salary at all,
                        // starts at 0001 without an existence check.
                        newSN = snPrefix + CommonHelper.FillZero(1, 4);
                    }
                }
                else
                {
                    newSN = snPrefix + CommonHelper.FillZero(1, 4);
                }

                return newSN;
            }
        }

        [UnitOfWork]
        public virtual async Task<bool> IsExistingSerialNumber(Guid? tenantId, string serialNumber)
        {
            using (CurrentTenant.Change(tenantId))
            {
                // Returns true when the repository counts at least one salary with this serial
                // number under the given tenant.
                if (await _salaryRepository.GetCountAsync(
                    serialNumber: serialNumber) > 0)
                    return true;

                return false;
            }
        }
    }
}
