/*
 * Sets the settlement state of one referral, loading it inside a given tenant's scope. The load,
 * the state change and the update run in one unit of work.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Services;
using Volo.Abp.Uow;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Referrals;

public class ReferralManager : DomainService,IReferralManager,ITransientDependency
{
    private readonly IReferralRepository _referralRepository;
    
    private readonly IUnitOfWorkManager _unitOfWorkManager;

    public ReferralManager(IReferralRepository referralRepository, IUnitOfWorkManager unitOfWorkManager)
    {
        _referralRepository = referralRepository;
        _unitOfWorkManager = unitOfWorkManager;
    }

    /// <summary>
    /// ABP applies this attribute through interception, which is why the method is virtual.
    /// </summary>
    [UnitOfWork]
    public virtual async Task UpdateSettlementStateAsync(Guid? tenantId, Guid referralId, SettlementStatus state)
    {
        // Switches the current tenant so the multi-tenant data filter matches tenantId; disposing
        // the scope restores the previous tenant.
        using (CurrentTenant.Change(tenantId))
        {
            // Because of the tenant filter, a referral that belongs to a different tenant is not
            // found.
            var query = (await _referralRepository.GetQueryableAsync()).Where(x => x.Id == referralId);
            var entity = await AsyncExecuter.FirstOrDefaultAsync(query);
            // An unknown id is ignored without error.
            if (entity != null)
            {
                entity.SettlementState = state;
                // The change is committed when the surrounding unit of work completes.
                await _referralRepository.UpdateAsync(entity);
            }
        }
    }
}
