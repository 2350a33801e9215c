/*
 * Runs once for one tenant, or for the host when the tenant is null, to move leaves through their
 * time-driven states and publish notification events. It first sets the culture from the tenant's
 * default-language setting. It then makes three passes over the leaves. Started Pending leaves,
 * and Overdue leaves whose end now lies at or after the check time, become Active and mark the
 * student as on leave. Active leaves past their end become Overdue and publish an overdue event;
 * those that already carry a ClosedTime are closed at once. Active leaves ending soon only get a
 * reminder event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zaltavan.School.Localization;
using Zaltavan.School.Students;
using Volo.Abp;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Linq;
using Volo.Abp.Localization;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;
using Volo.Abp.Timing;
using Microsoft.Extensions.Localization;
using Volo.Abp.Uow;

namespace Zaltavan.School.Approvals.BackgroundJobs;

/// <summary>
/// Receives the tenant and the check times through LeaveStateCheckJobArgs; LeaveStateCheckWorker
/// passes the same instant as both BeginTime and EndTime.
/// </summary>
public class LeaveStateCheckJob : AsyncBackgroundJob<LeaveStateCheckJobArgs>, ITransientDependency
{
    private readonly ILeaveRepository _leaveRepository;
    private readonly IStringLocalizer<SchoolResource> _localizer;
    private readonly ICurrentTenant _currentTenant;
    private readonly IAsyncQueryableExecuter _asyncExecuter;
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IDistributedEventBus _distributedEventBus;
    private readonly IClock _clock;
    private readonly ISettingProvider _settingProvider;
    private readonly IStudentRepository _studentRepository;
    private readonly StudentManager _studentManager;
    public LeaveStateCheckJob(
        ILeaveRepository leaveRepository,
        IStringLocalizer<SchoolResource> localizer,
        ICurrentTenant currentTenant,
        IAsyncQueryableExecuter asyncExecuter,
        IUnitOfWorkManager unitOfWorkManager,
        IDistributedEventBus distributedEventBus,
        IClock clock,
        ISettingProvider settingProvider,
        IStudentRepository studentRepository,
        Students.StudentManager studentManager)
    {
        _leaveRepository = leaveRepository;
        _localizer = localizer;
        _currentTenant = currentTenant;
        _asyncExecuter = asyncExecuter;
        _unitOfWorkManager = unitOfWorkManager;
        _distributedEventBus = distributedEventBus;
        _clock = clock;
        _settingProvider = settingProvider;
        _studentRepository = studentRepository;
        _studentManager = studentManager;
    }
    /// <summary>
    /// Opens its own new unit of work besides the attribute's, so the leave updates of the first
    /// two passes are committed together only when CompleteAsync runs after the tenant scope
    /// closes.
    /// </summary>
    [UnitOfWork]
    public async override Task ExecuteAsync(LeaveStateCheckJobArgs args)
    {
        using var uow = _unitOfWorkManager.Begin(requiresNew: true);
        // Switching the tenant makes the repositories, settings and student manager work on this
        // tenant's data.
        using (_currentTenant.Change(args.TenantId))
        {
            // The setting is read as "culture;uiCulture": "en;en-GB" gives culture en and UI
            // culture en-GB. A missing setting falls back to zh-Hans for both. A value without a
            // semicolon, such as "en", splits into one part, so the zh-Hans defaults stay.
            string defaultLanguage = await _settingProvider.GetOrNullAsync(LocalizationSettingNames.DefaultLanguage) ?? "zh-Hans;zh-Hans";
            string defaultCurrentCulture = "zh-Hans";
            string defaultCurrentUICulture = "zh-Hans";
            if (defaultLanguage.Split(";").Length > 1)
            {
                defaultCurrentCulture = defaultLanguage.Split(";")[0];
                defaultCurrentUICulture = defaultLanguage.Split(";")[1];
            }
            // Sets the culture the localizer uses below, so the leave type names and duration
            // texts in the published events come out in the tenant's default language.
            CultureHelper.Use(defaultCurrentCulture, defaultCurrentUICulture);

            var beginTime = args.BeginTime;
            var endTime = args.EndTime;

            // The same queryable is reused for all three passes; each Where builds a separate
            // query that ToListAsync runs.
            var queryable = await _leaveRepository.GetQueryableAsync();
            // 查询并更新已经开始的待批请假
            var beginQuery = queryable
                .Where(l =>
                    (l.BeginTime <= beginTime && l.LeaveState == LeaveStatus.Pending) ||
                    (l.EndTime >= endTime && l.LeaveState == LeaveStatus.Overdue));

            // Pass one: a Pending leave whose BeginTime is at or before the check time has
            // started. An Overdue leave whose EndTime is at or after the check time is no longer
            // past its end. Both become Active.
            var beginWaitingLeaves = await _asyncExecuter.ToListAsync(beginQuery);
            var updatingActivingLeaves = new List<Leave>();
            foreach (var leave in beginWaitingLeaves)
            {
                // Repeats the query's state filter. Each matching leave also sets the applicant's
                // student record to OnLeave through StudentManager, keyed by tenant and
                // ApplicantId.
                if (leave.LeaveState == LeaveStatus.Pending || leave.LeaveState == LeaveStatus.Overdue)
                {
                    leave.LeaveState = LeaveStatus.Active;
                    updatingActivingLeaves.Add(leave);

                    await _studentManager.UpdateStudentState(args.TenantId, leave.ApplicantId, StudentStatus.OnLeave);
                }
            }
            // The batch update is skipped when nothing changed.
            if (updatingActivingLeaves.Count > 0)
            {
                await _leaveRepository.UpdateManyAsync(updatingActivingLeaves);
            }

            // 查询并更新已经到结束时间，但是还没有归还离校证明材料的请假--逾期
            var endQuery = queryable
                .Where(l => l.EndTime <= endTime &&
                    (l.LeaveState == LeaveStatus.Active));

            // Pass two: Active leaves whose EndTime is at or before the check time have run past
            // their end and become Overdue.
            var endWaitingLeaves = await _asyncExecuter.ToListAsync(endQuery);
            var updatingOverDueLeaves = new List<Leave>();
            foreach (var leave in endWaitingLeaves)
            {
                if (leave.LeaveState == LeaveStatus.Active)
                {
                    leave.LeaveState = LeaveStatus.Overdue;
                    updatingOverDueLeaves.Add(leave);

                    // Overdue time runs from EndTime to now. Ended 2 h 35 min ago gives TotalHours
                    // 2.58, which is over 1, so XhourXminute gets "2" and "35". Ended 40 min ago
                    // gives 0.67, so Xminute gets "40". Exactly 60 minutes is not over 1 and falls
                    // to Xminute as "60".
                    await _distributedEventBus.PublishAsync(
                        new LeaveOverdueEto
                        {
                            TenantId = leave.TenantId,
                            ApplicantId = leave.ApplicantId,
                            LeaveId = leave.Id,
                            Number = leave.Number,
                            LeaveType = leave.LeaveType,
                            LeaveTypeLocalizedName = _localizer["Enum:LeaveType." + leave.LeaveType.ToString()],
                            Reason = leave.Reason,
                            BeginTime = leave.BeginTime,
                            EndTime = leave.EndTime,
                            DueTime = _clock.Now,
                            Duration = (_clock.Now - leave.EndTime).TotalHours,
                            DurationLocalizedName = (_clock.Now - leave.EndTime).TotalHours > 1 ? _localizer["XhourXminute", ((int)(_clock.Now - leave.EndTime).TotalHours).ToString(), (_clock.Now - leave.EndTime).Minutes.ToString()] : _localizer["Xminute", (_clock.Now - leave.EndTime).TotalMinutes.ToString("N0")],
                            CreatorUserId = null,
                            ClosedTime = leave.ClosedTime,
                        });

                    // A leave that already has a ClosedTime is completed right away instead of
                    // staying Overdue; AutoCloseLeave commits that in its own unit of work.
                    if (leave.ClosedTime.HasValue)
                    {
                        await AutoCloseLeave(leave);
                    }
                }
            }
            // Leaves closed by AutoCloseLeave are the same instances held in this list, so this
            // batch writes whatever state they hold at this point.
            if (updatingOverDueLeaves.Count > 0)
            {
                await _leaveRepository.UpdateManyAsync(updatingOverDueLeaves);
            }

            // 查询并更新将要逾期的请假--临近逾期提醒（不引起状态变化）
            var upcomingOverduedLeaveCheckMinutes = await _settingProvider.GetAsync("School.Leave.OverdueLeaveUpcoming_Minutes", 0);
            // Pass three only sends reminders and changes no state. It takes Active leaves ending
            // after the check time and no later than now plus the minutes setting, which defaults
            // to 0. With 30 and a run at 10:00, a leave ending at 10:20 is reminded and one ending
            // at 10:45 is not. With 0 the window shrinks to the moments between the check time and
            // now.
            var upcomingOverduedQuery = queryable
                .Where(l => l.EndTime <= _clock.Now.AddMinutes(upcomingOverduedLeaveCheckMinutes) &&
                    l.EndTime > endTime &&
                    (l.LeaveState == LeaveStatus.Active));

            var upcomingOverduedLeaves = await _asyncExecuter.ToListAsync(upcomingOverduedQuery);
            foreach (var leave in upcomingOverduedLeaves)
            {
                // Unlike the overdue event, Duration here is the approved length, EndTime minus
                // BeginTime: 09:00 to 17:30 gives 8.5 hours, sent as "8" and "30".
                await _distributedEventBus.PublishAsync(
                    new LeaveUpcomingOverdueEto
                    {
                        TenantId = leave.TenantId,
                        ApplicantId = leave.ApplicantId,
                        Number = leave.Number,
                        LeaveType = leave.LeaveType,
                        LeaveTypeLocalizedName = _localizer["Enum:LeaveType." + leave.LeaveType.ToString()],
                        Reason = leave.Reason,
                        BeginTime = leave.BeginTime,
                        EndTime = leave.EndTime,
                        Duration = (leave.EndTime - leave.BeginTime).TotalHours,
                        DurationLocalizedName = (leave.EndTime - leave.BeginTime).TotalHours > 1 ? _localizer["XhourXminute", ((int)(leave.EndTime - leave.BeginTime).TotalHours).ToString(), (leave.EndTime - leave.BeginTime).Minutes.ToString()] : _localizer["Xminute", (leave.EndTime - leave.BeginTime).TotalMinutes.ToString("N0")],
                        CreatorUserId = null,
                        ClosedTime = leave.ClosedTime,
                    });
            }

        }
        // Reached only when no step above threw; it commits the pass one and pass two updates.
        await uow.CompleteAsync();
    }

    /// <summary>
    /// Completes an overdue leave that already has a ClosedTime. It marks the leave Completed,
    /// overwrites ClosedTime with now, returns the student to InSchool and publishes a completed
    /// event. All of this runs in a new unit of work that commits apart from the job's outer one.
    /// </summary>
    private async Task AutoCloseLeave(Leave leave)
    {
        using (var currentUOW = _unitOfWorkManager.Begin(requiresNew: true))
        {
            leave.LeaveState = LeaveStatus.Completed;
            leave.ClosedTime = _clock.Now;
            await _leaveRepository.UpdateAsync(leave);

            // The student is matched by AppUserId against the leave's ApplicantId, the same id
            // pass one hands to StudentManager.
            var studentQuery = (await _studentRepository.GetQueryableAsync()).Where(e => e.AppUserId == leave.ApplicantId);
            var student = await _asyncExecuter.FirstOrDefaultAsync(studentQuery);
            await _studentManager.UpdateStudentState(student.TenantId, student.AppUserId.Value, StudentStatus.InSchool);

            // Actual duration is now minus BeginTime, clamped to zero when BeginTime is still
            // ahead. Began 26 h 10 min ago gives TotalHours 26.17, so the hour text is "26" and
            // the minutes "10". N0 formatting adds group separators for large counts, such as
            // "1,234".
            var actualDuration = (_clock.Now - leave.BeginTime);
            if (actualDuration.TotalMinutes <= 0)
            {
                actualDuration = new TimeSpan(0);
            }

            await _distributedEventBus.PublishAsync(
                new LeaveCompletedEto
                {
                    TenantId = leave.TenantId,
                    ApplicantId = leave.ApplicantId,
                    LeaveId = leave.Id,
                    Number = leave.Number,
                    LeaveType = leave.LeaveType,
                    LeaveTypeLocalizedName = _localizer["Enum:LeaveType." + leave.LeaveType.ToString()],
                    Reason = leave.Reason,
                    BeginTime = leave.BeginTime,
                    EndTime = leave.EndTime,
                    DueDuration = leave.Duration,
                    ActualDuration = actualDuration.TotalHours,
                    ActualDurationLocalizedName = actualDuration.TotalHours > 1 ? _localizer["XhourXminute", ((int)actualDuration.TotalHours).ToString("N0"), actualDuration.Minutes.ToString()] : _localizer["Xminute", actualDuration.TotalMinutes.ToString("N0")],
                    OperatorUserId = null,
                    CompletedTime = _clock.Now,
                    ClosedTime = leave.ClosedTime,
                });
            await currentUOW.CompleteAsync();
        }
    }
}
