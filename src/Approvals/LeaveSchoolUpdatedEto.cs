/*
 * Carries a changed leave-school application across the ABP event bus with the same fields as the
 * created event. Subscribers match on the EventName string, not the class name.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 离校申请变更事件总线对象
/// </summary>
[EventName("School.Approval.LeaveSchool.Updated")]
public class LeaveSchoolUpdatedEto
{
    public Guid? TenantId { get; set; }
    public Guid StudentId { get; set; }
    public LeaveSchoolType LeaveSchoolType { get; set; }
    public DateTime CheckoutTime { get; set; }
    public bool IsSetStudentInactive { get; set; }
    public bool IsSendSmsToApplicant { get; set; }
    public bool IsSendSmsToApplicantParents { get; set; }
}
