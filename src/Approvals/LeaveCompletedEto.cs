using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假销假事件总线对象
/// </summary>
[EventName("School.Approval.Leave.Completed")]
public class LeaveCompletedEto
{
    /// <summary>
    /// 租户 Id
    /// </summary>
    public Guid? TenantId { get; set; }
    /// <summary>
    /// 租户名称
    /// </summary>
    public string TenantName { get; set; }
    /// <summary>
    /// 申请人 Id
    /// </summary>
    public Guid ApplicantId { get; set; }
    /// <summary>
    /// 申请人名称
    /// </summary>
    public string ApplicantFullName { get; set; }
    /// <summary>
    /// 请假 Id
    /// </summary>
    public Guid LeaveId { get; set; }
    /// <summary>
    /// 请假单号
    /// </summary>
    public string Number { get; set; }
    /// <summary>
    /// 请假类型
    /// </summary>
    public LeaveType LeaveType { get; set; }
    /// <summary>
    /// 请假类型多语言名称
    /// </summary>
    public string LeaveTypeLocalizedName { get; set; }
    /// <summary>
    /// 请假事由
    /// </summary>
    public string Reason { get; set; }
    /// <summary>
    /// 实际开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }
    /// <summary>
    /// 实际结束时间
    /// </summary>
    public DateTime EndTime { get; set; }
    /// <summary>
    /// 应请假时长（小时）
    /// </summary>
    public double DueDuration { get; set; }
    /// <summary>
    /// 实际请假时长（小时）
    /// </summary>
    public double ActualDuration { get; set; }
    /// <summary>
    /// 实际请假时长多语言名称
    /// </summary>
    public string ActualDurationLocalizedName { get; set; }
    /// <summary>
    /// 操作人 Id
    /// </summary>
    public Guid? OperatorUserId { get; set; }
    /// <summary>
    /// 销假时间
    /// </summary>
    public DateTime CompletedTime { get; set; }
    /// <summary>
    /// 完成日期
    /// </summary>
    public DateTime? ClosedTime { get; set; }
}
