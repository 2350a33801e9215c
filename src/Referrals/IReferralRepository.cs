/*
 * Declares Guid-keyed queries for Referral entities on top of the generic repository. The filters
 * span key-result text, three integer progress values, proportion, point and basic amount ranges,
 * a ProgressStatus, referrer id, referral name, ReferralType, SettlementStatus and a creation-time
 * range. The navigation-property list and GetCountAsync also take student, user and referral
 * category ids. These two share one filter set, so they can be paired for paging.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

public interface IReferralRepository : IRepository<Referral, Guid>
{
    Task<ReferralWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Each numeric range uses its field's type: int for the progress values, double for proportion
    /// and point, and decimal for basic amount. Every bound is nullable and may be given alone.
    /// </summary>
    Task<List<ReferralWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? keyResult = null, int? progressInitialValueMin = null, int? progressInitialValueMax = null, int? progressCurrentValueMin = null, int? progressCurrentValueMax = null, int? progressTargetValueMin = null, int? progressTargetValueMax = null, ProgressStatus? progressState = null, double? proportionMin = null, double? proportionMax = null, double? pointMin = null, double? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string? referralName = null, ReferralType? referralType = null, SettlementStatus? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null, System.DateTime? creationTimeMin = null, System.DateTime? creationTimeMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Lacks studentId, appUserId and referralCategoryId, so it cannot narrow by those ids, but it
    /// still takes referrerId.
    /// </summary>
    Task<List<Referral>> GetListAsync(string? filterText = null, string? keyResult = null, int? progressInitialValueMin = null, int? progressInitialValueMax = null, int? progressCurrentValueMin = null, int? progressCurrentValueMax = null, int? progressTargetValueMin = null, int? progressTargetValueMax = null, ProgressStatus? progressState = null, double? proportionMin = null, double? proportionMax = null, double? pointMin = null, double? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string? referralName = null, ReferralType? referralType = null, SettlementStatus? settlementState = null, System.DateTime? creationTimeMin = null, System.DateTime? creationTimeMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Its parameters match the navigation-property list's filters one for one, without sorting or
    /// paging. Changing one signature without the other breaks that pairing.
    /// </summary>
    Task<long> GetCountAsync(string? filterText = null, string? keyResult = null, int? progressInitialValueMin = null, int? progressInitialValueMax = null, int? progressCurrentValueMin = null, int? progressCurrentValueMax = null, int? progressTargetValueMin = null, int? progressTargetValueMax = null, ProgressStatus? progressState = null, double? proportionMin = null, double? proportionMax = null, double? pointMin = null, double? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string? referralName = null, ReferralType? referralType = null, SettlementStatus? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null, System.DateTime? creationTimeMin = null, System.DateTime? creationTimeMax = null, CancellationToken cancellationToken = default);
}
