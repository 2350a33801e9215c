/*
 * Tests for the student manager, run under the test's own tenant. They cover creating and updating
 * students with name checks and optimistic concurrency, and setting a user's bunk, state and
 * points balance. They also check serial numbers built from term, grade and class codes, leave
 * state lookups, class membership checks, and the class changes that write history rows. Rows are
 * seeded with the base helpers; a creation time is passed where the newest row matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Approvals;
using Zaltavan.School.Classes;
using Zaltavan.School.Common;
using Zaltavan.School.Grades;
using Zaltavan.School.Students;
using Zaltavan.School.Terms;

namespace Zaltavan.School.Managers;

[Collection(SchoolCollection.Name)]
public class StudentManagerTests : ManagerTestBase
{
    private readonly Guid _userId = Guid.NewGuid();

    public StudentManagerTests(SchoolFixture fixture) : base(fixture) { }

    private static Student NewStudent(Guid? userId = null, Gender gender = Gender.Male, StudentStatus state = StudentStatus.InSchool,
        Guid? termId = null, Guid? gradeId = null, Guid? classId = null, string serialNumber = null) =>
        new(Guid.NewGuid(), userId, termId, gradeId, classId, null, null, null, null, "Li", gender, state, true, Guid.Empty,
            StudentProcessStatus.Pending, serialNumber: serialNumber);

    /// <summary>
    /// Inserts in its own unit of work so the row is committed before the manager runs.
    /// </summary>
    private Task<Student> AddStudent(Guid? userId = null, StudentStatus state = StudentStatus.InSchool) => InUow(sp => Insert(sp, NewStudent(userId, state: state)));

    /// <summary>
    /// The class code "C3" is the one that appears inside the expected serial numbers.
    /// </summary>
    private static Task<Class> NewClass(IServiceProvider sp) => Insert(sp, new Class(Guid.NewGuid(), "c", "C3", "c", "", true, 0));

    /// <summary>
    /// Phone number and points balance are not passed, so an update clears them. The stamp is
    /// handed through for the concurrency check.
    /// </summary>
    private Task<Student> Update(Guid id, string name, string stamp) => Call<StudentManager, Student>(m =>
        m.UpdateAsync(id, null, null, null, null, null, null, null, null, name, Gender.Female, StudentStatus.InSchool, true, Guid.Empty,
            StudentProcessStatus.Completed, concurrencyStamp: stamp));

    [Fact]
    public async Task CreateAsync_and_UpdateAsync_check_the_name_and_save_the_student()
    {
        var created = await Call<StudentManager, Student>(m => m.CreateAsync(_userId, null, null, null, null, null, null, null, "Wang", Gender.Male,
            StudentStatus.InSchool, true, Guid.Empty, StudentProcessStatus.Pending, phoneNumber: "13800000000", pointsBalance: 5));
        // The created student takes its tenant from the unit of work's current tenant.
        Assert.Equal(("Wang", "13800000000", TenantId), ((await GetAsync<Student>(created.Id)).Name, created.PhoneNumber, created.TenantId));

        await Update(created.Id, "Zhao", null);
        var updated = await GetAsync<Student>(created.Id);
        // Phone and points come back null because Update does not pass them.
        Assert.Equal(("Zhao", Gender.Female, null, null), (updated.Name, updated.Gender, updated.PhoneNumber, updated.PointsBalance));

        // A blank name and a 129-character name are both rejected with ArgumentException, and an
        // empty name fails on create too.
        await Assert.ThrowsAsync<ArgumentException>(() => Update(created.Id, " ", null));
        await Assert.ThrowsAsync<ArgumentException>(() => Update(created.Id, new string('x', 129), null));
        await Assert.ThrowsAsync<ArgumentException>(() => Call<StudentManager, Student>(m => m.CreateAsync(null, null, null, null, null, null, null, null, "",
            Gender.Male, StudentStatus.InSchool, true, Guid.Empty, StudentProcessStatus.Pending)));
    }

    [Fact]
    public async Task UpdateAsync_with_a_stale_concurrency_stamp_fails()
    {
        var student = await AddStudent();
        // This first update uses the stamp read at insert and succeeds.
        await Update(student.Id, "First", student.ConcurrencyStamp);

        // Reusing that old stamp no longer matches the stored row, so EF Core throws. The name
        // then stays "First".
        await Assert.ThrowsAsync<DbUpdateConcurrencyException>(() => Update(student.Id, "Second", student.ConcurrencyStamp));
        Assert.Equal("First", (await GetAsync<Student>(student.Id)).Name);
    }

    [Fact]
    public async Task UpdateStudentBunk_sets_the_bunk_and_room_of_the_users_student()
    {
        var student = await AddStudent(_userId);
        var other = await AddStudent(Guid.NewGuid());
        var (bunkId, roomId) = (Guid.NewGuid(), Guid.NewGuid());

        // The student is found by user id within the tenant; the other user's student keeps no
        // bunk.
        await Call<IStudentManager>(m => m.UpdateStudentBunk(TenantId, _userId, null, bunkId, roomId));

        Assert.Equal((bunkId, roomId), ((await GetAsync<Student>(student.Id)).BunkId, (await GetAsync<Student>(student.Id)).DormitoryRoomId));
        Assert.Null((await GetAsync<Student>(other.Id)).BunkId);
    }

    [Fact]
    public async Task UpdateStudentState_sets_the_state_of_the_users_student()
    {
        var student = await AddStudent(_userId);
        await Call<IStudentManager>(m => m.UpdateStudentState(TenantId, _userId, StudentStatus.UnderLeave));
        Assert.Equal(StudentStatus.UnderLeave, (await GetAsync<Student>(student.Id)).State);
    }

    [Fact]
    public async Task UpdateStudentPointsBalance_sets_the_balance_of_the_users_student()
    {
        var student = await AddStudent(_userId);
        await Call<IStudentManager>(m => m.UpdateStudentPointsBalance(TenantId, _userId, 42));
        Assert.Equal(42, (await GetAsync<Student>(student.Id)).PointsBalance);
    }

    /// <summary>Term, grade and class codes, then the next three-digit sequence of the class, then the gender code; taken numbers are skipped.</summary>
    [Theory]
    [InlineData(null, null, Gender.Male, "T1G2C30011")]
    [InlineData("T1G2C30071", null, Gender.Male, "T1G2C30081")]
    [InlineData("T1G2C30071", "T1G2C30082", Gender.Female, "T1G2C30092")]
    public async Task GetNewSerialNumberAsync_builds_the_number_from_codes_sequence_and_gender(string lastOfClass, string takenElsewhere, Gender gender, string expected)
    {
        // Expected numbers are T1 + G2 + C3, then a three-digit sequence, then 1 for male and 2
        // for female. With no class member the sequence is 001. After 007 it is 008. For a female,
        // 008 is already taken, giving 0092.
        var student = await InUow(async sp =>
        {
            var term = await Insert(sp, new Term(Guid.NewGuid(), "t", "t", "", "T1", 1, TermType.Semester, 0));
            var grade = await Insert(sp, new Grade(Guid.NewGuid(), "g", "G2", "", "g"));
            var @class = await NewClass(sp);
            // Only a student in the same term, grade and class feeds the sequence.
            if (lastOfClass != null) await Insert(sp, NewStudent(termId: term.Id, gradeId: grade.Id, classId: @class.Id, serialNumber: lastOfClass));
            // This student has no term, grade or class, so it matters only as a number that is
            // already taken.
            if (takenElsewhere != null) await Insert(sp, NewStudent(serialNumber: takenElsewhere));
            return await Insert(sp, NewStudent(gender: gender, termId: term.Id, gradeId: grade.Id, classId: @class.Id));
        });

        Assert.Equal(expected, await Call<IStudentManager, string>(m => m.GetNewSerialNumberAsync(TenantId, student.Id)));
        Assert.Equal(lastOfClass != null, await Call<IStudentManager, bool>(m => m.IsExistingSerialNumberAsync(TenantId, "T1G2C30071")));
        // The number just generated is not yet stored by anyone.
        Assert.False(await Call<IStudentManager, bool>(m => m.IsExistingSerialNumberAsync(TenantId, expected)));
    }

    /// <summary>A state comes back only for a student under leave whose newest leave ends by the due date.</summary>
    [Theory]
    [InlineData(StudentStatus.UnderLeave, -1, true)]
    [InlineData(StudentStatus.UnderLeave, 1, false)]
    [InlineData(StudentStatus.InSchool, -1, false)]
    public async Task GetLeaveStateNotAvailableAsync_reports_a_student_whose_newest_leave_ended(StudentStatus state, int newestEndsInHours, bool expected)
    {
        // The due time is noon today; each leave starts two days before it.
        var due = DateTime.Now.Date.AddHours(12);
        var student = await AddStudent(_userId, state);
        Leave NewLeave(int endsInHours) => new(Guid.NewGuid(), "n", LeaveType.Personal, due.AddDays(-2), due.AddHours(endsInHours), 1, "r",
            LeaveStatus.Active, ApprovalStatus.Approved) { ApplicantId = _userId };
        await InUow(async sp =>
        {
            // The older leave ended five hours before the due time. In the second case the newest
            // ends after it, so nothing is reported even though the older one ended.
            await Insert(sp, NewLeave(-5), due.AddDays(-2));
            await Insert(sp, NewLeave(newestEndsInHours), due.AddDays(-1));
        });

        var leaveState = await Call<IStudentManager, LeaveState>(m => m.GetLeaveStateNotAvailableAsync(TenantId, student.Id, due));

        Assert.Equal(expected, leaveState != null);
        if (expected)
            Assert.Equal((student.Id, false, due.AddHours(newestEndsInHours)), (leaveState.Student.Id, leaveState.IsAvailable, leaveState.Leave.EndTime));
    }

    [Fact]
    public async Task IsInClassAsync_counts_active_memberships_and_GetStudentClassAsync_gives_the_newest()
    {
        var studentId = (await AddStudent()).Id;
        var (classA, classB) = await InUow(async sp => ((await NewClass(sp)).Id, (await NewClass(sp)).Id));
        // classA has an older membership the check counts as active and a newer one it does not.
        // classB has only one it does not count.
        var newest = await InUow(async sp =>
        {
            await Insert(sp, new StudentClass(Guid.NewGuid(), studentId, classA, true, null, null, null, true, 0), DateTime.Now.AddDays(-2));
            await Insert(sp, new StudentClass(Guid.NewGuid(), studentId, classB, true, null, null, null, false, 0));
            return await Insert(sp, new StudentClass(Guid.NewGuid(), studentId, classA, false, null, null, null, false, 0), DateTime.Now.AddDays(-1));
        });

        Assert.True(await Call<IStudentManager, bool>(m => m.IsInClassAsync(TenantId, studentId, classA)));
        Assert.False(await Call<IStudentManager, bool>(m => m.IsInClassAsync(TenantId, studentId, classB)));
        // Under another tenant the active membership of classA is not found.
        Assert.False(await Call<IStudentManager, bool>(m => m.IsInClassAsync(Guid.NewGuid(), studentId, classA)));
        // The newest membership by creation time is returned even though it is not the one counted
        // as active.
        Assert.Equal(newest.Id, (await Call<IStudentManager, StudentClass>(m => m.GetStudentClassAsync(TenantId, studentId, classA))).Id);
    }

    [Fact]
    public async Task SetClassesAsync_activates_assigned_and_deactivates_cancelled_memberships_and_records_joins_and_leaves()
    {
        var student = await AddStudent();
        // The joined membership starts inactive and the left one starts active; the assertions
        // show each is flipped.
        var (joined, left) = await InUow(async sp => (
            await Insert(sp, new StudentClass(Guid.NewGuid(), student.Id, (await NewClass(sp)).Id, true, "new", null, null, false, 0)),
            await Insert(sp, new StudentClass(Guid.NewGuid(), student.Id, (await NewClass(sp)).Id, false, null, "moved", null, true, 0, checkOutDate: new DateTime(2024, 5, 1)))));

        await Call<IStudentManager>(m => m.SetClassesAsync(TenantId, student, new List<StudentClass> { joined }, new List<StudentClass> { left }));

        Assert.True((await GetAsync<StudentClass>(joined.Id)).IsActive);
        Assert.False((await GetAsync<StudentClass>(left.Id)).IsActive);
        // Exactly two histories exist in the tenant, one per changed membership.
        var histories = await InUow(async sp => await sp.GetRequiredService<IRepository<StudentClassHistory, Guid>>().GetListAsync());
        Assert.Equal(2, histories.Count);
        // A join records the joined membership's reason text.
        Assert.Contains(histories, h => (h.ClassId, h.ChangeType, h.Reason, h.StudentId, h.TenantId) == (joined.ClassId, StudentClassChangeType.Join, "new", student.Id, TenantId));
        // A leave records the other reason text and uses the check-out date as its changed time.
        Assert.Contains(histories, h => (h.ClassId, h.ChangeType, h.Reason, h.ChangedTime) == (left.ClassId, StudentClassChangeType.Leave, "moved", new DateTime(2024, 5, 1)));
    }
}
