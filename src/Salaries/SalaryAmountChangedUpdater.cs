/*
 * Handles the salary-amount-changed event by recomputing one staff pay-structure record. It loads
 * every salary of the staff member for the same pay structure and salary date, then rewrites the
 * record's paid flag, paid time, actual cost and current cost from them. It saves the record at
 * once and then publishes a StaffPayCostChangedEto for the annual cost period that spans the
 * record's dates. Everything runs under the event's tenant in one unit of work.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zaltavan.School.Staffs;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace Zaltavan.School.Salaries;

public class SalaryAmountChangedUpdater: IDistributedEventHandler<SalaryAmountChangedEto>, ITransientDependency
{
    private readonly IStaffPayStructureRepository _staffPayStructureRepository;
    private readonly IStaffAnnualCostRepository _staffAnnualCostRepository;
    private readonly ISalaryRepository _salaryRepository;
    private readonly ICurrentTenant _currentTenant;
    private readonly ILogger _logger;
    private readonly IDistributedEventBus _distributedEventBus;
    public SalaryAmountChangedUpdater(IStaffPayStructureRepository staffPayStructureRepository,
        IStaffAnnualCostRepository staffAnnualCostRepository,
        ISalaryRepository salaryRepository,
        ICurrentTenant currentTenant,
        ILogger<SalaryAmountChangedUpdater> logger,
        IDistributedEventBus distributedEventBus
    )
    {
        _staffPayStructureRepository = staffPayStructureRepository;
        _staffAnnualCostRepository = staffAnnualCostRepository;
        _salaryRepository = salaryRepository;
        _currentTenant = currentTenant;
        _logger = logger;
        _distributedEventBus = distributedEventBus;
    }

    [UnitOfWork]
    public virtual async Task HandleEventAsync(SalaryAmountChangedEto eventData)
    {
        // The tenant switch wraps both queries so the multi-tenant filter reads the event's
        // tenant, not the handler's ambient one.
        using (_currentTenant.Change(eventData.TenantId))
        {
            var salaryQueryable = (await _salaryRepository.GetQueryableAsync());
            // Runs synchronously through ToList. All salaries that share staff, structure and
            // exact SalaryDate form the group, and its count picks the branch below.
            var salaryRecords = salaryQueryable.Where(x => x.StaffId == eventData.StaffId
                                                   && x.PayStructureId == eventData.PayStructureId
                                                   && x.SalaryDate == eventData.SalaryDate).ToList();

            var queryable = (await _staffPayStructureRepository.GetQueryableAsync())
                .Where(x => x.StaffId == eventData.StaffId
                            && x.PayStructureId == eventData.PayStructureId
                            && x.SalaryDate == eventData.SalaryDate);
            // Only the first matching record is updated; with none, nothing is saved, published or
            // logged.
            var staffPayStructure = queryable.FirstOrDefault();
            if (staffPayStructure != null) {
                staffPayStructure.IsPaid = true;
                staffPayStructure.PaidTime = eventData.SalaryPaidTime;
                // With several salaries, the costs come from the stored rows. Example:
                // SalaryBeforeTax 3000 and 500 with PlannedCost 3200 and 0 give ActualCost 3500
                // and CurrentCost 3200.
                if (salaryRecords.Count > 1)
                {
                    staffPayStructure.ActualCost = salaryRecords.Sum(x => x.SalaryBeforeTax);
                    staffPayStructure.CurrentCost = salaryRecords.Sum(x => x.PlannedCost);
                }
                else if (salaryRecords.Count ==1)
                {
                    // With exactly one salary, the event's own amounts are used instead of the
                    // stored row.
                    staffPayStructure.ActualCost = eventData.SalaryBeforeTax;
                    staffPayStructure.CurrentCost = eventData.PlannedCost;
                }
                else if (salaryRecords.Count == 0)
                {
                    // With no salary left, the costs reset and the record goes back to unpaid,
                    // overriding the IsPaid and PaidTime set above.
                    staffPayStructure.ActualCost = 0;
                    staffPayStructure.CurrentCost = 0;
                    staffPayStructure.IsPaid = false;
                    staffPayStructure.PaidTime = null;
                }

                // The true argument saves immediately rather than at the end of the unit of work.
                await _staffPayStructureRepository.UpdateAsync(staffPayStructure, true);
                var realDBQuery = await _staffAnnualCostRepository.GetQueryableAsync();
                // Picks the first annual cost of this staff member whose StartDate–EndDate range
                // contains the record's BeginDate–EndDate; if none covers it, no event goes out.
                var staffAnnualCost = realDBQuery.Where(x=>x.StartDate <= staffPayStructure.BeginDate
                                                           && x.EndDate >= staffPayStructure.EndDate && x.StaffId == eventData.StaffId).FirstOrDefault();
                if (staffAnnualCost != null)
                {
                    await _distributedEventBus.PublishAsync(new StaffPayCostChangedEto
                    {
                        TenantId = staffPayStructure.TenantId,
                        StaffId = staffPayStructure.StaffId,
                        AnnualStartDate= staffAnnualCost.StartDate,
                        AnnualEndDate = staffAnnualCost.EndDate,
                        StaffAnnualCostId = staffAnnualCost.Id
                    });
                }
                _logger.LogInformation(
                    $"Tenant {eventData.TenantId}, update the staff pay structure for {eventData.PayStructureId} for {eventData.StaffId} with actual paid {eventData.ActualPaid} on {DateTime.Now}");
            }
        }
    }
}
