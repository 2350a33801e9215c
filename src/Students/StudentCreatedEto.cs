/*
 * Carries the data sent on the event bus when a student is created. The EventName attribute fixes
 * the bus name, so it does not depend on the class name.
 */
using System;
using Zaltavan.School.Common;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Students;

[EventName("School.Student.Created")]
public class StudentCreatedEto
{
    public Guid? TenantId { get; set; }

    public string TenantName { get; set; }

    public Guid StudentId { get; set; }

    public string FullName { get; set; }

    public bool IsSendSms { get; set; }

    public string PhoneNumber { get; set; }
}
