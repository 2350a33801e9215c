/*
 * Reads reward points history entries, either alone or each paired with the identity user they
 * belong to. ApplyFilter narrows the history table first. The navigation variants then left-join
 * the user through GetQueryForNavigationPropertiesAsync, and the list methods sort by a dynamic
 * string and page. GetCountAsync uses the same filters with no join, giving the total for the
 * filtered list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.EntityFrameworkCore;
using Volo.Abp.Identity;

namespace Zaltavan.School.RewardPoints;

public class EfCoreRewardPointsHistoryRepository : EfCoreRepository<SchoolDbContext, RewardPointsHistory, Guid>, IRewardPointsHistoryRepository
{
    public EfCoreRewardPointsHistoryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Returns the entry with the given id and its user, or null when no entry has that id, because
    /// FirstOrDefaultAsync yields null on an empty result.
    /// </summary>
    public virtual async Task<RewardPointsHistoryWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    /// <summary>
    /// Returns one page of filtered entries with their user; the defaults of skipCount 0 and
    /// maxResultCount int.MaxValue return every match.
    /// </summary>
    public virtual async Task<List<RewardPointsHistoryWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, int? pointsMin = null, int? pointsMax = null, int? pointsBalanceMin = null, int? pointsBalanceMax = null, decimal? usedAmountMin = null, decimal? usedAmountMax = null, string? message = null, DateTime? endDateMin = null, DateTime? endDateMax = null, int? validPointsMin = null, int? validPointsMax = null, Guid? relatedOrderId = null, DateTime? createdOnTimeMin = null, DateTime? createdOnTimeMax = null, RewardPointType? rewardPointType = null, Guid? appUserId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, pointsMin, pointsMax, pointsBalanceMin, pointsBalanceMax, usedAmountMin, usedAmountMax, message, endDateMin, endDateMax, validPointsMin, validPointsMax, relatedOrderId, createdOnTimeMin, createdOnTimeMax, rewardPointType, appUserId);
        // Sort keys must carry the RewardPointsHistory prefix because sorting runs on the joined
        // shape. The default orders by CreationTime, not by CreatedOnTime, which is the column the
        // createdOnTime range filters test.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "RewardPointsHistory.CreationTime desc, RewardPointsHistory.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Takes no user id, so ApplyFilter's null default leaves that filter off; sort keys here are
    /// unprefixed history properties.
    /// </summary>
    public virtual async Task<List<RewardPointsHistory>> GetListAsync(string? filterText = null, int? pointsMin = null, int? pointsMax = null, int? pointsBalanceMin = null, int? pointsBalanceMax = null, decimal? usedAmountMin = null, decimal? usedAmountMax = null, string? message = null, DateTime? endDateMin = null, DateTime? endDateMax = null, int? validPointsMin = null, int? validPointsMax = null, Guid? relatedOrderId = null, DateTime? createdOnTimeMin = null, DateTime? createdOnTimeMax = null, RewardPointType? rewardPointType = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, pointsMin, pointsMax, pointsBalanceMin, pointsBalanceMax, usedAmountMin, usedAmountMax, message, endDateMin, endDateMax, validPointsMin, validPointsMax, relatedOrderId, createdOnTimeMin, createdOnTimeMax, rewardPointType)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Counts with every list filter, user id included, but without sorting or paging, so it can be
    /// shown as the total beside a page.
    /// </summary>
    public virtual async Task<long> GetCountAsync(string? filterText = null, int? pointsMin = null, int? pointsMax = null, int? pointsBalanceMin = null, int? pointsBalanceMax = null, decimal? usedAmountMin = null, decimal? usedAmountMax = null, string? message = null, DateTime? endDateMin = null, DateTime? endDateMax = null, int? validPointsMin = null, int? validPointsMax = null, Guid? relatedOrderId = null, DateTime? createdOnTimeMin = null, DateTime? createdOnTimeMax = null, RewardPointType? rewardPointType = null, Guid? appUserId = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, pointsMin, pointsMax, pointsBalanceMin, pointsBalanceMax, usedAmountMin, usedAmountMax, message, endDateMin, endDateMax, validPointsMin, validPointsMax, relatedOrderId, createdOnTimeMin, createdOnTimeMax, rewardPointType, appUserId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The group join plus DefaultIfEmpty is a left join: an entry whose AppUserId is null or
    /// matches no user is kept, with AppUser null. The user key is cast to Guid? so it matches the
    /// nullable AppUserId in the join.
    /// </summary>
    protected virtual async Task<IQueryable<RewardPointsHistoryWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<RewardPointsHistory> query)
    {
        var dbContext = await GetDbContextAsync();
        return from x in query
               join user in dbContext.Set<IdentityUser>() on x.AppUserId equals (Guid?)user.Id into users
               from user in users.DefaultIfEmpty()
               select new RewardPointsHistoryWithNavigationProperties { RewardPointsHistory = x, AppUser = user };
    }

    /// <summary>
    /// Adds one condition per supplied filter and combines them with AND; null values and blank
    /// strings add nothing. Range bounds are inclusive, so pointsMin 10 with pointsMax 50 keeps
    /// entries whose Points are 10 through 50, and a min above its max leaves nothing.
    /// </summary>
    protected virtual IQueryable<RewardPointsHistory> ApplyFilter(IQueryable<RewardPointsHistory> query, string? filterText, int? pointsMin, int? pointsMax, int? pointsBalanceMin, int? pointsBalanceMax, decimal? usedAmountMin, decimal? usedAmountMax, string? message, DateTime? endDateMin, DateTime? endDateMax, int? validPointsMin, int? validPointsMax, Guid? relatedOrderId, DateTime? createdOnTimeMin, DateTime? createdOnTimeMax, RewardPointType? rewardPointType, Guid? appUserId = null)
    {
        // filterText and message both search Message, so supplying both requires the message to
        // contain each; relatedOrderId, rewardPointType and appUserId must match exactly.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Message.Contains(filterText))
            .WhereIf(pointsMin.HasValue, e => e.Points >= pointsMin.Value)
            .WhereIf(pointsMax.HasValue, e => e.Points <= pointsMax.Value)
            .WhereIf(pointsBalanceMin.HasValue, e => e.PointsBalance >= pointsBalanceMin.Value)
            .WhereIf(pointsBalanceMax.HasValue, e => e.PointsBalance <= pointsBalanceMax.Value)
            .WhereIf(usedAmountMin.HasValue, e => e.UsedAmount >= usedAmountMin.Value)
            .WhereIf(usedAmountMax.HasValue, e => e.UsedAmount <= usedAmountMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(message), e => e.Message.Contains(message))
            .WhereIf(endDateMin.HasValue, e => e.EndDate >= endDateMin.Value)
            .WhereIf(endDateMax.HasValue, e => e.EndDate <= endDateMax.Value)
            .WhereIf(validPointsMin.HasValue, e => e.ValidPoints >= validPointsMin.Value)
            .WhereIf(validPointsMax.HasValue, e => e.ValidPoints <= validPointsMax.Value)
            .WhereIf(relatedOrderId.HasValue, e => e.RelatedOrderId == relatedOrderId)
            .WhereIf(createdOnTimeMin.HasValue, e => e.CreatedOnTime >= createdOnTimeMin.Value)
            .WhereIf(createdOnTimeMax.HasValue, e => e.CreatedOnTime <= createdOnTimeMax.Value)
            .WhereIf(rewardPointType.HasValue, e => e.RewardPointType == rewardPointType)
            .WhereIf(appUserId.HasValue, e => e.AppUserId == appUserId);
    }
}
