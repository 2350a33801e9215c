/*
 * Declares a transient domain service that sets a referral's SettlementStatus, given a nullable
 * tenant id and the referral's id.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Services;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Referrals;

public interface IReferralManager : IDomainService, ITransientDependency
{
    Task UpdateSettlementStateAsync(Guid? tenantId, Guid referralId, SettlementStatus state);
}
