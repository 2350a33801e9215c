using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Services;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementManager : IDomainService, ITransientDependency
{
    /// <summary>
    /// Builds a new settlement number for the tenant, optionally scoped by referral category.
    /// </summary>
    Task<string> GetNewSerialNumber(Guid? tenantId, Guid? referralCategoryId);

    /// <summary>
    /// Checks whether the given settlement number already exists for the tenant.
    /// </summary>
    Task<bool> IsExistingSerialNumber(Guid? tenantId, string serialNumber);

    /// <summary>
    /// Sums the amounts already settled for one referral, returned as decimal.
    /// </summary>
    Task<decimal> GetReferralCumulativeSettlementAmountAsync(Guid? tenantId, Guid referralId);
}
