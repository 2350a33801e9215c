/*
 * Exercises the create and update managers through the base class's tenant. Each test creates a
 * row, updates it with changed arguments, reads the saved row back, then shows one argument that
 * the manager's checks reject with ArgumentException. The grade test instead inserts grades with
 * different date windows and asks which one is current.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Xunit;
using Zaltavan.School.Ages;
using Zaltavan.School.Attachments;
using Zaltavan.School.Classes;
using Zaltavan.School.Common;
using Zaltavan.School.Grades;
using Zaltavan.School.Salaries;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Managers;

/// <summary>The create and update managers: their checks and what they save.</summary>
[Collection(SchoolCollection.Name)]
public class EntityManagerTests : ManagerTestBase
{
    public EntityManagerTests(SchoolFixture fixture) : base(fixture) { }

    /// <summary>
    /// Staff creation shared by several tests; the name can be replaced to reach the name check.
    /// </summary>
    private Task<Staff> NewStaff(string name = "Chen") => Call<StaffManager, Staff>(m => m.CreateAsync(null, null, name, Gender.Male, false, phoneNumber: "139"));

    [Fact]
    public async Task StaffManager_creates_and_updates_a_staff_after_its_checks()
    {
        var staff = await NewStaff();
        // The tenant id comes from the current tenant, since no tenant argument is passed.
        Assert.Equal(("Chen", "139", TenantId), ((await GetAsync<Staff>(staff.Id)).Name, staff.PhoneNumber, staff.TenantId));

        // The update sets every field it takes, so leaving phoneNumber out stores null rather than
        // keeping 139.
        await Call<StaffManager, Staff>(m => m.UpdateAsync(staff.Id, null, null, "Lin", Gender.Female, true));
        var updated = await GetAsync<Staff>(staff.Id);
        Assert.Equal(("Lin", Gender.Female, true, null), (updated.Name, updated.Gender, updated.IsQuit, updated.PhoneNumber));

        // A blank name is rejected, as is a 17-digit phone number on update.
        await Assert.ThrowsAsync<ArgumentException>(() => NewStaff(" "));
        await Assert.ThrowsAsync<ArgumentException>(() => Call<StaffManager, Staff>(m => m.UpdateAsync(staff.Id, null, null, "Lin", Gender.Male, false, phoneNumber: new string('1', 17))));
    }

    [Fact]
    public async Task StaffPayStructureManager_creates_and_updates_a_staff_pay_structure()
    {
        // The staff pay structure needs a staff and a pay structure to refer to, so one of each is
        // made first.
        var (staffId, payStructureId) = ((await NewStaff()).Id, (await InUow(sp => Insert(sp, new PayStructure(Guid.NewGuid(), "p", "p", "", "", 0)))).Id);
        var begin = new DateTime(2024, 1, 1);
        var created = await Call<StaffPayStructureManager, StaffPayStructure>(m => m.CreateAsync(staffId, payStructureId, begin, begin.AddMonths(1), 100, false, 0, 80, false));

        // The update replaces the end date, costs, paid flag, lock flag and paid time. SalaryDate
        // is not passed and reads back null.
        await Call<StaffPayStructureManager, StaffPayStructure>(m => m.UpdateAsync(created.Id, staffId, payStructureId, begin, begin.AddMonths(2), 120, true, 90, 95, true, begin.AddDays(3)));

        var saved = await GetAsync<StaffPayStructure>(created.Id);
        Assert.Equal((TenantId, begin.AddMonths(2), 120m, true, 90m, 95m, true, begin.AddDays(3), (DateTime?)null),
            (saved.TenantId, saved.EndDate, saved.EstimatedCost, saved.IsPaid, saved.ActualCost, saved.CurrentCost, saved.LockCurrentCost, saved.PaidTime, saved.SalaryDate));
    }

    [Fact]
    public async Task ClassStaffManager_creates_and_updates_assignments_and_finds_them()
    {
        var staffId = (await NewStaff()).Id;
        var classId = (await InUow(sp => Insert(sp, new Class(Guid.NewGuid(), "c", "C", "c", "", true, 0)))).Id;
        var created = await Call<ClassStaffManager, ClassStaff>(m => m.CreateAsync(classId, staffId, true, false, false, 1, "adviser"));

        // The update passes no description, so the text given at creation reads back as null, and
        // the two role flags swap.
        await Call<ClassStaffManager, ClassStaff>(m => m.UpdateAsync(created.Id, classId, staffId, false, true, false, 2));

        var saved = await GetAsync<ClassStaff>(created.Id);
        Assert.Equal((TenantId, false, true, 2, null), (saved.TenantId, saved.IsClassAdviser, saved.IsHeadTeacher, saved.DisplayOrder, saved.Description));
        Assert.True(await Call<ClassStaffManager, bool>(m => m.IsInClassStaffsAsync(classId, staffId)));
        Assert.False(await Call<ClassStaffManager, bool>(m => m.IsInClassStaffsAsync(classId, Guid.NewGuid())));
        // A 257-character description is refused at creation.
        await Assert.ThrowsAsync<ArgumentException>(() => Call<ClassStaffManager, ClassStaff>(m => m.CreateAsync(classId, staffId, true, false, false, 1, new string('d', 257))));
    }

    [Fact]
    public async Task AgeManager_creates_and_updates_an_age()
    {
        var age = await Call<AgeManager, Age>(m => m.CreateAsync("6-8", 6.5f));
        // The update takes the concurrency stamp read at creation, as do the school grade and
        // attachment updates.
        await Call<AgeManager, Age>(m => m.UpdateAsync(age.Id, "7-9", 7.5f, age.ConcurrencyStamp));
        Assert.Equal(("7-9", 7.5f, TenantId), ((await GetAsync<Age>(age.Id)).Name, (await GetAsync<Age>(age.Id)).Value, age.TenantId));

        // An empty name is refused.
        await Assert.ThrowsAsync<ArgumentException>(() => Call<AgeManager, Age>(m => m.CreateAsync("", 1)));
    }

    [Fact]
    public async Task SchoolGradeManager_creates_and_updates_a_school_grade()
    {
        var grade = await Call<SchoolGradeManager, SchoolGrade>(m => m.CreateAsync("Junior", 1, stage: "S1"));
        // Stage is passed as null on update, so the S1 given at creation is cleared.
        await Call<SchoolGradeManager, SchoolGrade>(m => m.UpdateAsync(grade.Id, "Senior", 2, "d", null, "G", grade.ConcurrencyStamp));
        var saved = await GetAsync<SchoolGrade>(grade.Id);
        Assert.Equal(("Senior", 2, "d", null, "G", TenantId), (saved.Name, saved.ProcessSequence, saved.Description, saved.Stage, saved.Group, saved.TenantId));

        // A 257-character description is refused here too.
        await Assert.ThrowsAsync<ArgumentException>(() => Call<SchoolGradeManager, SchoolGrade>(m => m.CreateAsync("x", 1, new string('d', 257))));
    }

    [Fact]
    public async Task AttachmentManager_creates_and_updates_an_attachment()
    {
        var entityId = Guid.NewGuid();
        var attachment = await Call<AttachmentManager, Attachment>(m => m.CreateAsync("a.png", null, "Student", entityId, "photos", Guid.NewGuid(), "image/png", 1));
        var fileId = Guid.NewGuid();
        // Entity type, file id, description and display order change, and group goes from photos
        // to null.
        await Call<AttachmentManager, Attachment>(m => m.UpdateAsync(attachment.Id, "b.png", "d", "Staff", entityId, null, fileId, null, 2, attachment.ConcurrencyStamp));
        var saved = await GetAsync<Attachment>(attachment.Id);
        Assert.Equal(("b.png", "Staff", fileId, null, 2, TenantId), (saved.Name, saved.EntityType, saved.FileId, saved.Group, saved.DisplayOrder, saved.TenantId));

        // A whitespace entity type is refused.
        await Assert.ThrowsAsync<ArgumentException>(() => Call<AttachmentManager, Attachment>(m => m.CreateAsync("a", null, " ", entityId, null, Guid.NewGuid(), null, 1)));
    }

    [Fact]
    public async Task GradeManager_finds_the_grade_whose_window_holds_now()
    {
        var now = DateTime.Now;
        // Four windows are inserted: one that ended a year ago, one with only a start a year ago,
        // one starting tomorrow, and one running from a month ago to a month ahead. Only the last
        // is expected as current, so the start-only grade is not returned even though it began
        // before now.
        var current = await InUow(async sp =>
        {
            await Insert(sp, new Grade(Guid.NewGuid(), "past", "P", "", "past", now.AddYears(-2), now.AddYears(-1)));
            await Insert(sp, new Grade(Guid.NewGuid(), "open", "O", "", "open", now.AddYears(-1)));
            await Insert(sp, new Grade(Guid.NewGuid(), "next", "N", "", "next", now.AddDays(1), now.AddYears(1)));
            return await Insert(sp, new Grade(Guid.NewGuid(), "now", "C", "", "now", now.AddMonths(-1), now.AddMonths(1)));
        });

        Assert.Equal(current.Id, (await Call<IGradeManager, Grade>(m => m.GetCurrentGradeAsync(TenantId)))?.Id);
        // A tenant with no grades gives null.
        Assert.Null(await Call<IGradeManager, Grade>(m => m.GetCurrentGradeAsync(Guid.NewGuid())));
    }
}
