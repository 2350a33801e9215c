/*
 * Carries a reminder that an Active leave is close to its end time and is published on the
 * distributed event bus under the fixed name in EventName. LeaveStateCheckJob fills it, with
 * Duration as the approved length in hours.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Approvals;

[EventName("School.Approval.Leave.UpcomingOverdue")]
public class LeaveUpcomingOverdueEto
{
    public Guid? TenantId { get; set; }
    public Guid ApplicantId { get; set; }
    public string? ApplicantFullName { get; set; }
    public Guid LeaveId { get; set; }
    public string? Number { get; set; }
    public LeaveType LeaveType { get; set; }
    public string? LeaveTypeLocalizedName { get; set; }
    public string? Reason { get; set; }
    public DateTime BeginTime { get; set; }
    public DateTime EndTime { get; set; }
    /// <summary>
    /// 批准时长
    /// </summary>
    public double Duration
    {
        get; set;
    }

    /// <summary>
    /// Duration rendered through the XhourXminute or Xminute resource text.
    /// </summary>
    public string? DurationLocalizedName
    {
        get; set;
    }

    public Guid? CreatorUserId { get; set; }
    public DateTime? ClosedTime { get; set; }

}
