/*
 * Exercises the leave and leave-school managers against rows inserted in the base class's tenant.
 * It covers daily serial numbering, serial-number and pass lookups scoped to a given tenant, the
 * check for an applicant's unfinished leave, and the recording of leave changes. The helpers build
 * rows that differ only in what each test needs. Now comes from the application clock, so
 * expectations use the same time source as the managers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Timing;
using Xunit;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.Managers;

[Collection(SchoolCollection.Name)]
public class ApprovalManagerTests : ManagerTestBase
{
    public ApprovalManagerTests(SchoolFixture fixture) : base(fixture) { }

    private DateTime Now => Fixture.Get<IClock>().Now;

    private static Leave NewLeave(string number, Guid applicantId = default, LeaveStatus state = LeaveStatus.Active) =>
        new(Guid.NewGuid(), number, LeaveType.Personal, DateTime.Now, DateTime.Now.AddDays(1), 1, "r", state, ApprovalStatus.Approved) { ApplicantId = applicantId };

    private static LeaveSchool NewLeaveSchool(string number, Guid studentId = default) =>
        new(Guid.NewGuid(), number, LeaveSchoolType.Graduation, DateTime.Now, ApprovalStatus.Approved, "r", "", "c") { StudentId = studentId };

    /// <summary>Both managers number daily: today's newest row (by creation time) gives the counter; yesterday's rows don't count.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Daily_serial_numbers_continue_todays_newest_and_restart_on_a_new_day(bool leaveSchool)
    {
        // Serial numbers are the clock's date as yyyyMMdd followed by a four-digit counter.
        var today = Now.ToString("yyyyMMdd");
        // Asked for the test's tenant, from a unit of work of the caller's tenant.
        Task<string> NewNumber(Guid? callerTenantId) => Fixture.WithUnitOfWorkAsync(callerTenantId, sp => leaveSchool
            ? sp.GetRequiredService<ILeaveSchoolManager>().GetNewSerialNumberAsync(TenantId)
            : sp.GetRequiredService<ILeaveManager>().GetNewSerialNumberAsync(TenantId));
        // The creation time passed to Insert lets the test order rows by creation independently of
        // their numbers.
        Task Add(string number, DateTime created) => InUow(sp => leaveSchool
            ? Insert(sp, NewLeaveSchool(number), created)
            : Insert(sp, NewLeave(number), created));

        Assert.Equal(today + "0001", await NewNumber(TenantId));
        // Yesterday's 0099 does not share today's date prefix, so numbering still starts at 0001.
        await Add(Now.AddDays(-1).ToString("yyyyMMdd") + "0099", Now.AddDays(-1));
        Assert.Equal(today + "0001", await NewNumber(TenantId));

        // 0050 is the larger number but 0041 is newer by a second, so the next number is 0041 + 1
        // = 0042, not 0051.
        await Add(today + "0050", Now.AddSeconds(-2));
        await Add(today + "0041", Now.AddSeconds(-1));
        Assert.Equal(today + "0042", await NewNumber(TenantId));
        // The given tenant counts, not the caller's (here the host).
        Assert.Equal(today + "0042", await NewNumber(null));
    }

    [Fact]
    public async Task IsExistingSerialNumberAsync_looks_in_the_given_tenant()
    {
        // One number of each kind shows that each manager searches only its own rows: the leave
        // manager does not see the leave-school number.
        await InUow(async sp => { await Insert(sp, NewLeave("202401010007")); await Insert(sp, NewLeaveSchool("202401020003")); });

        Assert.True(await Call<ILeaveManager, bool>(m => m.IsExistingSerialNumberAsync(TenantId, "202401010007")));
        Assert.False(await Call<ILeaveManager, bool>(m => m.IsExistingSerialNumberAsync(TenantId, "202401020003")));
        Assert.False(await Call<ILeaveManager, bool>(m => m.IsExistingSerialNumberAsync(Guid.NewGuid(), "202401010007")));
        Assert.True(await Call<ILeaveSchoolManager, bool>(m => m.IsExistingSerialNumberAsync(TenantId, "202401020003")));
        Assert.False(await Call<ILeaveSchoolManager, bool>(m => m.IsExistingSerialNumberAsync(Guid.NewGuid(), "202401020003")));
    }

    [Theory]
    [InlineData(LeaveStatus.Pending, true)]
    [InlineData(LeaveStatus.Completed, false)]
    public async Task IsExistingNotCompletedLeaveAsync_is_true_while_a_leave_of_the_applicant_is_not_completed(LeaveStatus state, bool expected)
    {
        var applicantId = Guid.NewGuid();
        // The second leave belongs to another applicant, so only the first leave's state decides
        // the result: Pending gives true, Completed gives false.
        await InUow(async sp => { await Insert(sp, NewLeave("1", applicantId, state)); await Insert(sp, NewLeave("2", Guid.NewGuid())); });

        Assert.Equal(expected, await Call<ILeaveManager, bool>(m => m.IsExistingNotCompletedLeaveAsync(TenantId, applicantId, null, null)));
    }

    [Fact]
    public async Task CreateLeaveChangeAsync_records_the_change_of_the_leave()
    {
        var leaveId = Guid.NewGuid();
        await Call<ILeaveManager>(m => m.CreateLeaveChangeAsync(TenantId, leaveId, LeaveStatus.Active, LeaveChangeReason.Activated, null));
        await Call<ILeaveManager>(m => m.CreateLeaveChangeAsync(TenantId, leaveId, LeaveStatus.Completed, LeaveChangeReason.Completed, null));

        // Ordered by ChangeTime so the two changes read back in the order they were made.
        var changes = await InUow(async sp => (await sp.GetRequiredService<IRepository<LeaveChange, Guid>>().GetListAsync()).OrderBy(c => c.ChangeTime).ToList());
        Assert.Equal(new[] { LeaveChangeReason.Activated, LeaveChangeReason.Completed }, changes.Select(c => c.LeaveChangeReason));
        Assert.All(changes, c => Assert.Equal((TenantId, leaveId), (c.TenantId, c.LeaveId)));
        // ChangeTime falls within the minute before the clock's now, which shows the manager
        // stamps it from the clock.
        Assert.InRange(changes[0].ChangeTime, Now.AddMinutes(-1), Now);
    }

    [Fact]
    public async Task IsExistingLeaveSchoolAsync_finds_a_pass_of_the_student()
    {
        var studentId = Guid.NewGuid();
        await InUow(sp => Insert(sp, NewLeaveSchool("1", studentId)));

        // A pass is found only when both the tenant and the student match.
        Assert.True(await Call<ILeaveSchoolManager, bool>(m => m.IsExistingLeaveSchoolAsync(TenantId, studentId)));
        Assert.False(await Call<ILeaveSchoolManager, bool>(m => m.IsExistingLeaveSchoolAsync(TenantId, Guid.NewGuid())));
        Assert.False(await Call<ILeaveSchoolManager, bool>(m => m.IsExistingLeaveSchoolAsync(Guid.NewGuid(), studentId)));
    }
}
