/*
 * Declares the queries for reward-point history records on top of the ABP generic repository for
 * RewardPointsHistory keyed by Guid. There are three query shapes, and they share one set of
 * optional filters. One is a list that carries navigation properties, one is a plain entity list,
 * and one is a count. The two lists take sorting, maxResultCount and skipCount. These default to
 * int.MaxValue and 0, so a call without paging arguments asks for every matching row from the
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.RewardPoints;

/// <summary>
/// Inserting, updating, deleting and single lookups come from IRepository; this interface adds only
/// the filtered queries below.
/// </summary>
public interface IRewardPointsHistoryRepository : IRepository<RewardPointsHistory, Guid>
{
    /// <summary>
    /// Loads one history record by id together with its related entities.
    /// </summary>
    Task<RewardPointsHistoryWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Every filter defaults to null, so callers name only the ones they need. Each Min/Max pair
    /// bounds one value: points, balance, used amount, end date, valid points or creation time.
    /// </summary>
    Task<List<RewardPointsHistoryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        int? pointsMin = null,
        int? pointsMax = null,
        int? pointsBalanceMin = null,
        int? pointsBalanceMax = null,
        decimal? usedAmountMin = null,
        decimal? usedAmountMax = null,
        string? message = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        int? validPointsMin = null,
        int? validPointsMax = null,
        Guid? relatedOrderId = null,
        DateTime? createdOnTimeMin = null,
        DateTime? createdOnTimeMax = null,
        RewardPointType? rewardPointType = null,
        Guid? appUserId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other two queries, this list has no appUserId parameter, so it cannot be narrowed
    /// to one user.
    /// </summary>
    Task<List<RewardPointsHistory>> GetListAsync(
        string? filterText = null,
        int? pointsMin = null,
        int? pointsMax = null,
        int? pointsBalanceMin = null,
        int? pointsBalanceMax = null,
        decimal? usedAmountMin = null,
        decimal? usedAmountMax = null,
        string? message = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        int? validPointsMin = null,
        int? validPointsMax = null,
        Guid? relatedOrderId = null,
        DateTime? createdOnTimeMin = null,
        DateTime? createdOnTimeMax = null,
        RewardPointType? rewardPointType = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as GetListWithNavigationPropertiesAsync but no sorting or paging, and
    /// returns a long, so it can give the total behind one page of that list.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        int? pointsMin = null,
        int? pointsMax = null,
        int? pointsBalanceMin = null,
        int? pointsBalanceMax = null,
        decimal? usedAmountMin = null,
        decimal? usedAmountMax = null,
        string? message = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        int? validPointsMin = null,
        int? validPointsMax = null,
        Guid? relatedOrderId = null,
        DateTime? createdOnTimeMin = null,
        DateTime? createdOnTimeMax = null,
        RewardPointType? rewardPointType = null,
        Guid? appUserId = null,
        CancellationToken cancellationToken = default);
}
