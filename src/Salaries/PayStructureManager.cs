/*
 * Computes the total pay of a pay structure from its join rows, inside one unit of work and under
 * the given tenant.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Options;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;
namespace Zaltavan.School.Salaries;

public class PayStructureManager : DomainService, IPayStructureManager
{
    private readonly IPayStructurePayUnitRepository _payStructurePayUnitRepository;

    public PayStructureManager(IPayStructurePayUnitRepository payStructurePayUnitRepository)
    {
        _payStructurePayUnitRepository = payStructurePayUnitRepository;
    }

    /// <summary>
    /// 计算工资结构的费用总和（如果该项未包含在总和项目中，则忽略）
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="payStructureId"></param>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task<decimal> GetTotalPayAmount(Guid? tenantId, Guid payStructureId)
    {
        // Switches the ambient tenant so the tenant filter selects tenantId's rows, with null
        // meaning the host; the previous tenant returns when the block ends.
        using (CurrentTenant.Change(tenantId))
        {
            var quertyable = (await _payStructurePayUnitRepository.GetQueryableAsync())
                .Where(pspu => pspu.PayStructureId == payStructureId);
            var payStrucuturePayUnitList = await AsyncExecuter.ToListAsync(quertyable);
            decimal due = 0;
            foreach (var pspu in payStrucuturePayUnitList)
            {
                // Rows flagged NotIncludedInTotal are skipped, and IsDeduction is not consulted,
                // so deduction rows add like any other. Example: rows 1000×1.5 and 300×2 plus an
                // excluded 200×1 give 1500 + 600 = 2100; no rows give 0.
                if (!pspu.NotIncludedInTotal){
                    due = due + pspu.BaseAmount * pspu.Factor;
                }
            }
            return due;
        }
    }
}
