/*
 * Serializable arguments for a background job, carrying a tenant id and a begin-to-end time
 * window.
 */
using System;

namespace Zaltavan.School.Approvals.BackgroundJobs
{
    [Serializable]
    public class LeaveStateCheckJobArgs
    {
        public Guid? TenantId { get; set; }

        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
