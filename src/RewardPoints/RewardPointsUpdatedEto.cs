using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.RewardPoints;

/// <summary>
/// Handlers match on this fixed name rather than the class name, so changing the string breaks
/// existing subscribers.
/// </summary>
[EventName("School.RewardPoints.Updated")]
public class RewardPointsUpdatedEto
{
    /// <summary>
    /// 当前租户
    /// </summary>
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 积分变动数
    /// </summary>
    public int Points { get; set; }

    /// <summary>
    /// 积分余额
    /// </summary>
    public int? PointsBalance { get; set; }

    /// <summary>
    /// 变动说明
    /// </summary>
    public string? Message { get; set; }

    /// <summary>
    /// 获得积分的UserID
    /// </summary>
    public Guid? UserId { get; set; }

    /// <summary>
    /// 更新时间
    /// </summary>
    public DateTime UpdatedTime { get; set; }
}
