/*
 * Handles the distributed LeaveCreatedEto by marking the applicant's student record UnderLeave
 * through StudentManager.UpdateStudentState, in the event's tenant.
 */
using System;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Terms;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Threading;
using Volo.Abp.Timing;
using Volo.Abp.Uow;

namespace Zaltavan.School.Students
{
    public class StudentStateUpdater : IDistributedEventHandler<LeaveCreatedEto>, ITransientDependency
    {
        private readonly StudentManager _studentManager;
        private readonly IClock _clock;

        public StudentStateUpdater(StudentManager studentManager, IClock clock)
        {
            _studentManager = studentManager;
            _clock = clock;
        }

        [UnitOfWork]
        public virtual async Task HandleEventAsync(LeaveCreatedEto eventData)
        {
            // Only a leave that has already begun by the current clock time changes the state. A
            // leave created for a later start does nothing here.
            if (eventData.BeginTime <= _clock.Now)
            {
                await _studentManager.UpdateStudentState(eventData.TenantId, eventData.ApplicantId, StudentStatus.UnderLeave);
            }
        }
    }
}
