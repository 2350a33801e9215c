/*
 * Applies a leave-school record to the student and frees the student's bunk when a leave-school is
 * created or updated; both events go through the same steps. Under the event's tenant it loads the
 * student with details and maps the leave-school type to a student state. It sets the check-out
 * date, optionally deactivates the student and saves. It then finds the bunk most recently created
 * for the student's user and clears its occupant and times. Each handler runs in its own new unit
 * of work, completed at the end.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;
using Zaltavan.School.Students;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Identity;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace Zaltavan.School.Approvals;
public class LeaveSchoolRelevanceUpdater : IDistributedEventHandler<LeaveSchoolCreatedEto>, IDistributedEventHandler<LeaveSchoolUpdatedEto>, ITransientDependency
{
    private readonly IStudentRepository _studentRepository;
    private readonly IBunkRepository _bunkRepository;
    private readonly IRepository<IdentityUser, Guid> _appUserRepository;
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IAsyncQueryableExecuter _asyncExecuter;
    private readonly ICurrentTenant _currentTenant;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    public LeaveSchoolRelevanceUpdater(
        IStudentRepository studentRepository,
        IBunkRepository bunkRepository,
        IRepository<IdentityUser, Guid> appUsersRepository,
        IUnitOfWorkManager unitOfWorkManager,
        ICurrentTenant currentTenant,
        IAsyncQueryableExecuter asyncExecuter,
        Microsoft.Extensions.Logging.ILogger<LeaveSchoolRelevanceUpdater> logger)
    {
        _studentRepository = studentRepository;
        _bunkRepository = bunkRepository;
        _appUserRepository = appUsersRepository;
        _unitOfWorkManager = unitOfWorkManager;
        _currentTenant = currentTenant;
        _asyncExecuter = asyncExecuter;
        _logger = logger;
    }
    /// <summary>
    /// Identical in body to the updated-event handler below, so a change to one needs the same
    /// change in the other.
    /// </summary>
    [UnitOfWork]
    public virtual async Task HandleEventAsync(LeaveSchoolCreatedEto eventData)
    {
        using var uow = _unitOfWorkManager.Begin(requiresNew: true);

        using (_currentTenant.Change(eventData.TenantId))
        {
            // Loads the student with details, or throws when no student has this id, ending the
            // handler before anything is written.
            var student = await _studentRepository.GetAsync(eventData.StudentId, true);
            // A type with no case here leaves the student's State as it was, while CheckOutDate
            // and IsActive are still updated.
            switch (eventData.LeaveSchoolType)
            {
                case LeaveSchoolType.SeekMedicalAttention:
                    student.State = StudentStatus.Hospitalization;
                    break;
                case LeaveSchoolType.ApplyForaLeaveofAbsence:
                    student.State = StudentStatus.LeaveOfAbsence;
                    break;
                case LeaveSchoolType.Resignation:
                    student.State = StudentStatus.Resignation;
                    break;
                case LeaveSchoolType.Graduation:
                    student.State = StudentStatus.Graduation;
                    break;
                default:
                    break;
            }
            student.CheckOutDate = eventData.CheckoutTime;
            // The flag can only turn IsActive off; a false flag never reactivates a student.
            if (eventData.IsSetStudentInactive)
            {
                student.IsActive = false;
            }
            await _studentRepository.UpdateAsync(student);
            // Pushes the student change to the database within the open unit of work before the
            // bunk lookup; the unit of work itself completes at the end.
            await _unitOfWorkManager!.Current!.SaveChangesAsync();

            // A student with no linked user skips the bunk step, since bunks are matched by
            // UserId.
            if (student.AppUserId is not null)
            {
                var query = (await _bunkRepository.GetQueryableAsync()).Where(x => x.UserId == student.AppUserId.Value);
                // Ordering by CreationTime descending picks the newest bunk record when the user
                // has several; only that one is cleared.
                query = query.OrderByDescending(x => x.CreationTime);
                var bunk = await _asyncExecuter.FirstOrDefaultAsync(query);
                if (bunk is not null)
                {
                    // Clears the check-in and check-out times and every occupant id and sets State
                    // to BunkStatus.InUse.
                    bunk.CheckinTime = null;
                    bunk.CheckoutTime = null;
                    bunk.State = BunkStatus.InUse;
                    bunk.UserId = null;
                    bunk.StudentId = null;
                    bunk.StaffId = null;

                    await _bunkRepository.UpdateAsync(bunk);
                }
            }
        }

        await uow.CompleteAsync();
    }

    /// <summary>
    /// Runs the same steps for an edited leave-school, so a new type or check-out time overwrites
    /// the values written at creation.
    /// </summary>
    [UnitOfWork]
    public virtual async Task HandleEventAsync(LeaveSchoolUpdatedEto eventData)
    {
        using var uow = _unitOfWorkManager.Begin(requiresNew: true);

        using (_currentTenant.Change(eventData.TenantId))
        {
            var student = await _studentRepository.GetAsync(eventData.StudentId, true);
            switch (eventData.LeaveSchoolType)
            {
                case LeaveSchoolType.SeekMedicalAttention:
                    student.State = StudentStatus.Hospitalization;
                    break;
                case LeaveSchoolType.ApplyForaLeaveofAbsence:
                    student.State = StudentStatus.LeaveOfAbsence;
                    break;
                case LeaveSchoolType.Resignation:
                    student.State = StudentStatus.Resignation;
                    break;
                case LeaveSchoolType.Graduation:
                    student.State = StudentStatus.Graduation;
                    break;
                default:
                    break;
            }
            student.CheckOutDate = eventData.CheckoutTime;
            if (eventData.IsSetStudentInactive)
            {
                student.IsActive = false;
            }
            await _studentRepository.UpdateAsync(student);
            await _unitOfWorkManager!.Current!.SaveChangesAsync();

            if (student.AppUserId is not null)
            {
                var query = (await _bunkRepository.GetQueryableAsync()).Where(x => x.UserId == student.AppUserId.Value);
                query = query.OrderByDescending(x => x.CreationTime);
                var bunk = await _asyncExecuter.FirstOrDefaultAsync(query);
                if (bunk is not null)
                {
                    bunk.CheckinTime = null;
                    bunk.CheckoutTime = null;
                    bunk.State = BunkStatus.InUse;
                    bunk.UserId = null;
                    bunk.StudentId = null;
                    bunk.StaffId = null;

                    await _bunkRepository.UpdateAsync(bunk);
                }
            }
        }
        // Completes the unit of work only after the tenant scope has ended.
        await uow.CompleteAsync();

    }
}
