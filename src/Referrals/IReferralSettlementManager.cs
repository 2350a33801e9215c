using JetBrains.Annotations;
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Referrals;

/// <summary>
/// Domain operations for settlement numbers and settled totals, each run in the given tenant.
/// </summary>
public interface IReferralSettlementManager : IDomainService, ITransientDependency
{
    /// <summary>
    /// Query the new Referral Settlement number. 
    /// </summary>
    /// <param name="tenantId">TenantId</param>
    /// <param name="referralCategoryId">Id of the Referral Category</param>  
    /// <exception cref="UserFriendlyException"></exception>
    Task<string> GetNewSerialNumber(Guid? tenantId, Guid? referralCategoryId);

    /// <summary>
    /// Determine if the Referral Settlement number is existing
    /// </summary>
    /// <param name="tenantId">TenantId</param>
    /// <param name="serialNumber">Referral Settlement number need to be query</param> 
    Task<bool> IsExistingSerialNumber(Guid? tenantId, string serialNumber);

    /// <summary>
    /// Returns the sum of SettlementAmount over completed settlements of the referral, or zero when
    /// there are none.
    /// </summary>
    Task<decimal> GetReferralCumulativeSettlementAmountAsync(Guid? tenantId, Guid referralId);
}
