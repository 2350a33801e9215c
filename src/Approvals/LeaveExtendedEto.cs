using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假延长事件总线对象
/// </summary>
[EventName("School.Approval.Leave.Extended")]
public class LeaveExtendedEto
{
    /// <summary>
    /// 租户 Id
    /// </summary>
    public Guid? TenantId { get; set; }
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
    /// 开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }
    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime EndTime { get; set; }
    /// <summary>
    /// 延长申请时间
    /// </summary>
    public DateTime ExtendedTime { get; set; }
    /// <summary>
    /// 历时（小时）
    /// </summary>
    public double Duration { get; set; }
    /// <summary>
    /// 历时多语言名称
    /// </summary>
    public string DurationLocalizedName { get; set; }
    /// <summary>
    /// 创建人 Id
    /// </summary>
    public Guid? CreatorUserId { get; set; }
}
