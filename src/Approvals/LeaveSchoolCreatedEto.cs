/*
 * Carries a newly created leave-school application across the ABP event bus. Subscribers match on
 * the EventName string rather than on the class name, so changing that string changes which
 * subscribers receive it.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 离校申请事件总线对象
/// </summary>
[EventName("School.Approval.LeaveSchool.Created")]
public class LeaveSchoolCreatedEto
{
    public Guid? TenantId { get; set; }
    public Guid StudentId { get; set; }
    public LeaveSchoolType LeaveSchoolType { get; set; }
    public DateTime CheckoutTime { get; set; }
    public bool IsSetStudentInactive { get; set; }
    public bool IsSendSmsToApplicant { get; set; }
    public bool IsSendSmsToApplicantParents { get; set; }
}
