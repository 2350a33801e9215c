/*
 * Domain service contract for reward points. It covers reading and reducing a user's balance,
 * adding new history entries, and fetching, inserting, updating and deleting single entries.
 * Because it derives from ITransientDependency, ABP registers implementations in dependency
 * injection with a transient lifetime.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.RewardPoints;

public interface IRewardPointsManager : IDomainService, ITransientDependency
{
    Task<int> GetReducedPointsBalanceAsync(int rewardPointsBalance);

    Task<int> GetRewardPointsBalanceAsync(Guid userId);

    /// <summary>
    /// Only tenantId, userId and points must be passed. The rest default to an empty message, a
    /// zero used amount, the Standard point type, and no dates or related order. It returns the id
    /// of the new entry.
    /// </summary>
    Task<Guid> AddRewardPointsHistoryEntryAsync(
        Guid? tenantId,
        Guid userId,
        int points,
        string message = "",
        decimal usedAmount = 0,
        RewardPointType rewardPointType = RewardPointType.Standard,
        DateTime? activatingDate = null,
        DateTime? endDate = null,
        Guid? relatedOrderId = null);

    Task<RewardPointsHistory> GetRewardPointsHistoryEntryByIdAsync(Guid rewardPointsHistoryId);

    Task InsertRewardPointsHistoryEntryAsync(RewardPointsHistory rewardPointsHistory);

    Task UpdateRewardPointsHistoryEntryAsync(RewardPointsHistory rewardPointsHistory);

    Task DeleteRewardPointsHistoryEntryAsync(RewardPointsHistory rewardPointsHistory);
}
