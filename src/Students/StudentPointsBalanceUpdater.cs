/*
 * Handles the distributed RewardPointsUpdatedEto by writing the event's points balance onto the
 * student linked to the event's user, in the event's tenant, through
 * StudentManager.UpdateStudentPointsBalance.
 */
using System;
using System.Threading.Tasks;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Terms;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Threading;
using Volo.Abp.Uow;

namespace Zaltavan.School.Students
{
    public class StudentPointsBalanceUpdater : IDistributedEventHandler<RewardPointsUpdatedEto>, ITransientDependency
    {
        private readonly StudentManager _studentManager;

        public StudentPointsBalanceUpdater(StudentManager studentManager)
        {
            _studentManager = studentManager;
        }

        /// <summary>
        /// A null or empty UserId changes nothing, and a null PointsBalance clears the stored
        /// balance.
        /// </summary>
        [UnitOfWork]
        public virtual async Task HandleEventAsync(RewardPointsUpdatedEto eventData)
        {
            await _studentManager.UpdateStudentPointsBalance(eventData.TenantId, eventData.UserId, eventData.PointsBalance);
        }
    }
}
