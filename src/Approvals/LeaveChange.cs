/*
 * Records one state change of a leave request, with its reason and the time it happened, scoped to
 * a tenant and able to carry extra properties. LeaveManager.CreateLeaveChangeAsync builds it
 * through the empty constructor and an object initializer, setting LeaveId and TenantId, which the
 * other constructor does not take.
 */
using System;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假日志领域实体
/// </summary>
public class LeaveChange : AuditedEntity<Guid>, IMultiTenant, IHasExtraProperties
{
    /// <summary>
    /// 租户 Id
    /// </summary>
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// 请假状态
    /// </summary>
    public virtual LeaveStatus LeaveState { get; set; }
    /// <summary>
    /// 变更原因
    /// </summary> 
    public virtual LeaveChangeReason LeaveChangeReason { get; set; }
    /// <summary>
    /// 变更时间
    /// </summary>
    public virtual DateTime ChangeTime { get; set; }
    /// <summary>
    /// 请假 Id
    /// </summary>
    public Guid LeaveId { get; set; }

    /// <summary>
    /// 扩展属性
    /// </summary>
    public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; }

    public LeaveChange()
    {
        // Both constructors create the dictionary and then apply the configured defaults, so
        // ExtraProperties is set however the object is built.
        ExtraProperties = new ExtraPropertyDictionary();
        this.SetDefaultsForExtraProperties();
    }

    public LeaveChange(
        Guid id,
        LeaveStatus leaveState,
        LeaveChangeReason leaveChangeReason,
        DateTime changeTime
    )
    {
        Id = id;
        LeaveState = leaveState;
        LeaveChangeReason = leaveChangeReason;
        ChangeTime = changeTime;

        ExtraProperties = new ExtraPropertyDictionary();
        this.SetDefaultsForExtraProperties();
    }
}
