/*
 * Event payload carried under the name "School.Student.Updated", with tenant, student id, full
 * name, an SMS flag and a phone number.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Students
{
    [EventName("School.Student.Updated")]
    public class StudentUpdatedEto
    {
        public Guid? TenantId { get; set; }

        public string TenantName { get; set; }

        public Guid StudentId { get; set; }

        public string FullName { get; set; }

        public bool IsSendSms { get; set; }

        public string PhoneNumber { get; set; }
    }
}
