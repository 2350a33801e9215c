/*
 * Computes a user's reward points balance and writes point history rows. The balance sums Points
 * over the user's rows whose CreatedOnTime, the activation time, has passed and whose EndDate is
 * unset or still ahead. AddRewardPointsHistoryEntryAsync reads that balance and gives the new row
 * that balance plus its points, delaying positive points by the activation settings when no
 * activating date is passed. The other methods cap a balance per order or pass rows straight to
 * the repository.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Volo.Abp.Domain.Services;
using Volo.Abp.Settings;
using Volo.Abp.Uow;
using Zaltavan.School.Settings;

namespace Zaltavan.School.RewardPoints;

/// <summary>
/// 积分领域管理
/// </summary>
public class RewardPointsManager : DomainService, IRewardPointsManager
{
    private readonly IRewardPointsHistoryRepository _rewardPointsHistoryRepository;
    private readonly ISettingProvider _settingProvider;

    public RewardPointsManager(IRewardPointsHistoryRepository rewardPointsHistoryRepository, ISettingProvider settingProvider)
    {
        _rewardPointsHistoryRepository = rewardPointsHistoryRepository;
        _settingProvider = settingProvider;
    }

    /// <summary>
    /// 单笔订单可用积分：超过最大值（大于0时生效）时取最大值
    /// </summary>
    public virtual async Task<int> GetReducedPointsBalanceAsync(int rewardPointsBalance)
    {
        var maximum = await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.MaximumRewardPointsToUsePerOrder);
        // A maximum of 0 or less means no cap; with a maximum of 500, a balance of 800 gives 500
        // and 300 stays 300.
        return maximum > 0 && rewardPointsBalance > maximum ? maximum : rewardPointsBalance;
    }

    /// <summary>
    /// 当前租户下用户的积分余额：已激活且未过期的积分之和
    /// </summary>
    [UnitOfWork]
    public virtual async Task<int> GetRewardPointsBalanceAsync(Guid userId)
    {
        // Both bounds use one timestamp: a row activating exactly now counts, and a row ending
        // exactly now does not.
        var now = Clock.Now;
        var queryable = (await _rewardPointsHistoryRepository.GetQueryableAsync())
            .Where(x => x.AppUserId == userId && x.CreatedOnTime <= now && (x.EndDate == null || x.EndDate > now));
        return await AsyncExecuter.SumAsync(queryable, x => x.Points);
    }

    /// <summary>
    /// 新增积分历史；CreatedOnTime 为激活时间，未指定时获得的积分按激活延迟设置推后
    /// </summary>
    [UnitOfWork]
    public virtual async Task<Guid> AddRewardPointsHistoryEntryAsync(
        [CanBeNull] Guid? tenantId,
        Guid userId,
        int points,
        string message = "",
        decimal usedAmount = 0,
        RewardPointType rewardPointType = RewardPointType.Standard,
        DateTime? activatingDate = null,
        DateTime? endDate = null,
        Guid? relatedOrderId = null)
    {
        // The balance lookup and the insert both run under tenantId, which can differ from the
        // caller's tenant; the previous tenant comes back when the block ends.
        using (CurrentTenant.Change(tenantId))
        {
            if (!activatingDate.HasValue)
            {
                activatingDate = Clock.Now;
                // Only positive points wait for activation; zero or negative entries activate at
                // once.
                if (points > 0)
                {
                    var delay = await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.ActivationDelay);
                    var period = (RewardPointsActivatingDelayPeriod)await _settingProvider.GetAsync<int>(SchoolSettings.RewardPoints.ActivationDelayPeriodId);
                    activatingDate = activatingDate.Value.AddHours(period.ToHours(delay));
                }
            }

            // The balance handed to the row counts these points even before they activate: a
            // balance of 100 plus 50 delayed points gives 150, while GetRewardPointsBalanceAsync
            // still sums 100 until the activating date.
            var rewardPointsHistory = new RewardPointsHistory(GuidGenerator.Create(), points, usedAmount, message,
                activatingDate.Value, rewardPointType, await GetRewardPointsBalanceAsync(userId) + points, endDate, relatedOrderId: relatedOrderId)
            {
                TenantId = tenantId,
                AppUserId = userId
            };

            await _rewardPointsHistoryRepository.InsertAsync(rewardPointsHistory, autoSave: true);

            return rewardPointsHistory.Id;
        }
    }

    [UnitOfWork]
    public virtual async Task<RewardPointsHistory> GetRewardPointsHistoryEntryByIdAsync(Guid rewardPointsHistoryId)
    {
        return await _rewardPointsHistoryRepository.GetAsync(rewardPointsHistoryId);
    }

    [UnitOfWork]
    public virtual async Task InsertRewardPointsHistoryEntryAsync(RewardPointsHistory rewardPointsHistory)
    {
        // No autoSave, tenant switch, balance or activation date here: the row is stored as given.
        await _rewardPointsHistoryRepository.InsertAsync(rewardPointsHistory);
    }

    [UnitOfWork]
    public virtual async Task UpdateRewardPointsHistoryEntryAsync(RewardPointsHistory rewardPointsHistory)
    {
        await _rewardPointsHistoryRepository.UpdateAsync(rewardPointsHistory);
    }

    [UnitOfWork]
    public virtual async Task DeleteRewardPointsHistoryEntryAsync(RewardPointsHistory rewardPointsHistory)
    {
        await _rewardPointsHistoryRepository.DeleteAsync(rewardPointsHistory);
    }
}
