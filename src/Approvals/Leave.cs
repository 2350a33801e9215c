/*
 * Holds one leave request as an audited, tenant-scoped entity: a number, type, time span with a
 * duration in hours, reason, leave and approval states, applicant and optional closing time. The
 * full constructor checks text lengths and copies every other argument as given, while the empty
 * constructor builds an entity with no checks. LeaveManager reads CreationTime, Number,
 * ApplicantId and LeaveState from these rows when issuing daily numbers and looking for unfinished
 * leave.
 */
using System;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假领域实体
/// </summary>
public class Leave : AuditedEntity<Guid>, IMultiTenant
{
    /// <summary>
    /// 租户 Id
    /// </summary>
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// 编号
    /// </summary>
    public virtual string Number { get; set; }
    /// <summary>
    /// 请假类型
    /// </summary>
    public virtual LeaveType LeaveType { get; set; }
    /// <summary>
    /// 开始时间
    /// </summary>
    public virtual DateTime BeginTime { get; set; }
    /// <summary>
    /// 结束时间
    /// </summary>
    public virtual DateTime EndTime { get; set; }
    /// <summary>
    /// 关闭日期
    /// </summary>
    public virtual DateTime? ClosedTime { get; set; }
    /// <summary>
    /// 历时（小时）
    /// </summary>
    public virtual double Duration { get; set; }
    /// <summary>
    /// 请假事由
    /// </summary>
    public virtual string Reason { get; set; }
    /// <summary>
    /// 请假状态
    /// </summary>
    public virtual LeaveStatus LeaveState { get; set; }
    /// <summary>
    /// 审批状态
    /// </summary>
    public virtual ApprovalStatus ApprovalState { get; set; }
    /// <summary>
    /// 申请人信息
    /// </summary>
    public Guid ApplicantId { get; set; }

    /// <summary>
    /// Builds an instance without any length checks, leaving every value to the setters.
    /// </summary>
    public Leave() {}

    public Leave(
        Guid id,
        [NotNull] string number,
        LeaveType leaveType,
        DateTime beginTime,
        DateTime endTime,
        double duration,
        [NotNull] string reason,
        LeaveStatus leaveState,
        ApprovalStatus approvalState,
        DateTime? closedTime = null
    )
    {

        Id = id;
        // Number is rejected beyond 64 characters and Reason beyond 256; TenantId and ApplicantId
        // are not set by this constructor and stay at their defaults until assigned.
        Check.Length(number, nameof(number), 64);
        Check.Length(reason, nameof(reason), 256);

        Number = number;
        LeaveType = leaveType;
        BeginTime = beginTime;
        EndTime = endTime;
        Duration = duration;
        Reason = reason;
        LeaveState = leaveState;
        ApprovalState = approvalState;
        ClosedTime = closedTime;
    }
}
