/*
 * Records one change to a user's reward points: the points, an optional balance, the amount used,
 * a message, the time and the point type. It can also hold an expiry, the points still valid and a
 * related order. The constructor checks only that the message is at most 256 characters, and it
 * leaves AppUserId unset.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.RewardPoints;

/// <summary>
/// 积分历史
/// </summary>
public class RewardPointsHistory : AuditedEntity<Guid>,IMultiTenant
{
    /// <summary>
    /// 租户ID
    /// </summary>
    public virtual Guid? TenantId { get; set; }

    /// <summary>
    /// 用户ID
    /// </summary>
    public Guid? AppUserId { get; set; }

    /// <summary>
    /// 积分数
    /// </summary>
    public virtual int Points { get; set; }

    /// <summary>
    /// 积分余额
    /// </summary>
    public virtual int? PointsBalance { get; set; }

    /// <summary>
    /// 已使用金额
    /// </summary>
    public virtual decimal UsedAmount { get; set; }

    /// <summary>
    /// 说明
    /// </summary>
    public virtual string? Message { get; set; }

    /// <summary>
    /// 发生时间
    /// </summary>
    public virtual DateTime CreatedOnTime { get; set; }

    /// <summary>
    /// 积分类型
    /// </summary>
    public virtual RewardPointType RewardPointType { get; set; }

    /// <summary>
    /// 过期时间
    /// </summary>
    public virtual DateTime? EndDate { get; set; }

    /// <summary>
    /// 可用积分
    /// </summary>
    public virtual int? ValidPoints { get; set; }

    /// <summary>
    /// 关联订单。积分消费时使用
    /// </summary>
    public virtual Guid? RelatedOrderId { get; set; }

    /// <summary>
    /// Leaves every property at its default, with no validation.
    /// </summary>
    public RewardPointsHistory()
    {

    }

    /// <summary>
    /// The optional balance, expiry, valid points and order default to null when they are omitted.
    /// </summary>
    public RewardPointsHistory(Guid id, int points, decimal usedAmount, string message, DateTime createdOnTime, RewardPointType rewardPointType, int? pointsBalance = null, DateTime? endDate = null, int? validPoints = null, Guid? relatedOrderId = null)
    {
        Id = id;
        // A null message passes; only one longer than 256 characters throws.
        Check.Length(message, nameof(message), 256);
        Points = points;
        UsedAmount = usedAmount;
        Message = message;
        CreatedOnTime = createdOnTime;
        RewardPointType = rewardPointType;
        // The balance is stored exactly as passed and is not derived from Points.
        PointsBalance = pointsBalance;
        EndDate = endDate;
        ValidPoints = validPoints;
        RelatedOrderId = relatedOrderId;
    }
}
