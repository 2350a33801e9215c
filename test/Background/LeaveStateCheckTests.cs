/*
 * Seeds leaves in a tenant row that really exists, fires the LeaveStateCheckWorker Quartz job once
 * by its key, then polls the SMS outbox and reads the leave and student states back. The first
 * test uses three leaves: a pending one whose window has begun, an active one whose end has
 * passed, and an active one ending in ten minutes. The second test uses an overdue leave whose end
 * lies in the future again and an active leave that already carries a closed time. AddLeaveAsync
 * links each leave to its student through the applicant user id, and ReadAsync returns both states
 * as one pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.School.Approvals;
using Zaltavan.School.Students;

namespace Zaltavan.School.Background;

[Collection(SchoolCollection.Name)]
public class LeaveStateCheckTests
{
    private readonly SchoolFixture _fixture;

    public LeaveStateCheckTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Worker_starts_begun_leaves_marks_ended_ones_overdue_and_texts_applicants_and_approvers()
    {
        var tenantId = await BackgroundData.NewTenantAsync(_fixture);
        var now = DateTime.Now;
        // Pending started an hour ago, overdue ended two hours ago, and upcoming ends in ten
        // minutes; each gets its own student and phone number.
        var (pending, overdue, upcoming) = (await AddLeaveAsync(tenantId, LeaveStatus.Pending, now.AddHours(-1), now.AddDays(1)),
            await AddLeaveAsync(tenantId, LeaveStatus.Active, now.AddDays(-1), now.AddHours(-2)),
            await AddLeaveAsync(tenantId, LeaveStatus.Active, now.AddHours(-1), now.AddMinutes(10)));
        var approverPhone = SchoolFixture.NewPhone();
        await _fixture.WithUnitOfWorkAsync(tenantId, async sp =>
        {
            var approverUser = new IdentityUser(Guid.NewGuid(), "approver" + approverPhone, approverPhone + "@school.test", tenantId);
            approverUser.SetPhoneNumber(approverPhone);
            await sp.GetRequiredService<IRepository<IdentityUser, Guid>>().InsertAsync(approverUser);
            // The approval row ties this user to the overdue leave only, so the approver text
            // (template 188575) goes to this phone and to no other.
            await sp.GetRequiredService<IApproverRepository>().InsertAsync(
                new Approver(Guid.NewGuid(), ApprovalType.Leave, ApprovalStatus.Approved, "", "", overdue.LeaveId, approverUser.Id));
        });

        await _fixture.Scheduler.TriggerJob(new JobKey("LeaveStateCheckWorker"));

        var sms = await PollOutboxAsync(l => l.Count >= 3, pending.Phone, overdue.Phone, upcoming.Phone, approverPhone);
        // Only the first two tab-separated fields, the number and the template id, are compared.
        // Sorting both sides makes the check independent of the order in which the worker sends.
        Assert.Equal(new[] { "+86" + overdue.Phone + "\t701794", "+86" + upcoming.Phone + "\t945617", "+86" + approverPhone + "\t188575" }.Order(),
            sms.Select(l => string.Join("\t", l.Split('\t').Take(2))).Order().ToArray());
        // A pending leave whose begin has passed becomes Active, and its student becomes OnLeave.
        Assert.Equal((LeaveStatus.Active, StudentStatus.OnLeave), await ReadAsync(tenantId, pending));
        // A leave that has ended turns Overdue, yet its student stays InSchool.
        Assert.Equal((LeaveStatus.Overdue, StudentStatus.InSchool), await ReadAsync(tenantId, overdue));
        Assert.Equal((LeaveStatus.Active, StudentStatus.InSchool), await ReadAsync(tenantId, upcoming));
    }

    [Fact]
    public async Task Worker_reactivates_an_overdue_leave_back_in_its_window_and_completes_a_closed_one()
    {
        var tenantId = await BackgroundData.NewTenantAsync(_fixture);
        var now = DateTime.Now;
        var extended = await AddLeaveAsync(tenantId, LeaveStatus.Overdue, now.AddDays(-1), now.AddDays(1));
        // This leave still reads Active and its student OnLeave, but its closed time was set an
        // hour ago.
        var closed = await AddLeaveAsync(tenantId, LeaveStatus.Active, now.AddDays(-1), now.AddHours(-2), now.AddHours(-1), StudentStatus.OnLeave);

        await _fixture.Scheduler.TriggerJob(new JobKey("LeaveStateCheckWorker"));

        // The condition is met by the first line. PollOutboxAsync then pauses and reads again, so
        // a late second text would still make Assert.Single fail.
        var sms = await PollOutboxAsync(l => l.Count > 0, closed.Phone);
        Assert.StartsWith("+86" + closed.Phone + "\t947840\t", Assert.Single(sms));
        Assert.Equal((LeaveStatus.Active, StudentStatus.OnLeave), await ReadAsync(tenantId, extended));
        Assert.Equal((LeaveStatus.Completed, StudentStatus.InSchool), await ReadAsync(tenantId, closed));
        var closedTime = await _fixture.WithUnitOfWorkAsync(tenantId, async sp => (await sp.GetRequiredService<ILeaveRepository>().GetAsync(closed.LeaveId)).ClosedTime);
        // The seeded closed time was an hour before the test started, so a later value shows the
        // worker wrote its own closing time.
        Assert.True(closedTime > now);
    }

    private async Task<(Guid LeaveId, Guid StudentId, string Phone)> AddLeaveAsync(Guid tenantId, LeaveStatus state, DateTime begin, DateTime end,
        DateTime? closedTime = null, StudentStatus studentState = StudentStatus.InSchool)
    {
        var userId = Guid.NewGuid();
        var phone = SchoolFixture.NewPhone();
        Student student = null;
        Leave leave = null;
        await _fixture.SeedAsync(tenantId, () =>
        {
            student = SchoolFixture.NewStudent("学生" + phone[^4..], phone, userId);
            student.State = studentState;
            // The hour count is derived from the window; for example, a begin one day ago and an
            // end two hours ago give 22 hours.
            leave = new Leave(Guid.NewGuid(), "L" + phone, LeaveType.Personal, begin, end, (end - begin).TotalHours, "回家", state, ApprovalStatus.Approved, closedTime)
                { ApplicantId = userId };
            return new object[] { student, leave };
        });
        return (leave.Id, student.Id, phone);
    }

    private Task<(LeaveStatus, StudentStatus)> ReadAsync(Guid tenantId, (Guid LeaveId, Guid StudentId, string Phone) leave) =>
        _fixture.WithUnitOfWorkAsync(tenantId, async sp => ((await sp.GetRequiredService<ILeaveRepository>().GetAsync(leave.LeaveId)).LeaveState,
            (await sp.GetRequiredService<IStudentRepository>().GetAsync(leave.StudentId)).State));

    /// <summary>The outbox lines to the given numbers, read until the condition holds (at most 30 s) and then once more after a pause.</summary>
    private async Task<List<string>> PollOutboxAsync(Func<List<string>, bool> done, params string[] phones)
    {
        // The outbox is read synchronously; the result is wrapped in a task only to fit PollAsync.
        Task<List<string>> Read() => Task.FromResult(_fixture.OutboxLines(phones).ToList());
        await BackgroundData.PollAsync(Read, done);
        // The pause and the second read catch lines that arrive just after the condition first
        // holds.
        await Task.Delay(500);
        return await Read();
    }
}
