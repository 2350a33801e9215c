/*
 * Handles a change of a bunk's occupant on the distributed event bus by passing the tenant, new
 * and previous user, bunk and room ids to StudentManager.UpdateStudentBunk.
 */
using System;
using System.Threading.Tasks;
using Zaltavan.School.Bunks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

namespace Zaltavan.School.Students;

public class StudentBunkUpdater :
    IDistributedEventHandler<BunkUserChangedEto>,
    ITransientDependency
{
    private readonly StudentManager _studentManager;

    public StudentBunkUpdater(StudentManager studentManager)
    {
        _studentManager = studentManager;
    }

    /// <summary>
    /// Runs the update in a unit of work; the method stays virtual so the interception can apply.
    /// </summary>
    [UnitOfWork]
    public virtual async Task HandleEventAsync(BunkUserChangedEto eventData)
    {
        await _studentManager.UpdateStudentBunk(eventData.TenantId, eventData.UserId, eventData.PreviousUserId, eventData.BunkId, eventData.RoomId);
    }
}
