/*
 * Publishes leave events for a seeded applicant and checks, per recipient, the outbox lines each
 * handler sends as template id plus pipe-joined parameters. SeedApplicantAsync supplies a student
 * linked to a user, one primary contact listed twice and one secondary contact. The fixed Begin
 * time keeps the formatted times in the expected args stable. The tests cover: the student state
 * set on creation, who is texted, how the setting, the number's prefix and an auto-close change
 * the creation text, and the texts for extension, completion, overdue and upcoming overdue.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.School.Approvals;
using Zaltavan.School.Classes;
using Zaltavan.School.Common;
using Zaltavan.School.Settings;
using Zaltavan.School.Staffs;
using Zaltavan.School.Students;
using static Zaltavan.School.Events.EventTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Events;

[Collection(SchoolCollection.Name)]
public class LeaveEventTests
{
    /// <summary>
    /// Every expected time follows from this value in MM/dd HH:mm form: Begin itself is 14:05, and
    /// Begin + 2 h gives 16:05.
    /// </summary>
    private static readonly DateTime Begin = new(2030, 5, 3, 14, 5, 0);
    private readonly SchoolFixture _fixture;

    public LeaveEventTests(SchoolFixture fixture) { _fixture = fixture; }

    /// <summary>An applicant (a student with an app user) with one primary contact, listed twice, and one secondary contact.</summary>
    private async Task<(Guid TenantId, Guid UserId, Student Student, string Parent, string Secondary)> SeedApplicantAsync(string phoneNumber = null, Guid? classId = null)
    {
        var tenantId = Guid.NewGuid();
        var userId = Guid.NewGuid();
        string parent = NewPhone(), secondary = NewPhone();
        Student student = null;
        await _fixture.SeedAsync(tenantId, () =>
        {
            student = NewStudent("王小明", phoneNumber ?? NewPhone(), userId, classId: classId);
            return new object[] { student, NewContact(student.Id, parent), NewContact(student.Id, parent), NewContact(student.Id, secondary, false) };
        });
        return (tenantId, userId, student, parent, secondary);
    }

    /// <summary>
    /// A leave that began an hour ago puts the applicant UnderLeave, while one starting in an hour
    /// leaves the applicant InSchool.
    /// </summary>
    [Theory]
    [InlineData(-1, StudentStatus.UnderLeave)]
    [InlineData(1, StudentStatus.InSchool)]
    public async Task Leave_created_marks_the_applicant_under_leave_once_begun(int beginInHours, StudentStatus expected)
    {
        var (tenantId, userId, student, _, _) = await SeedApplicantAsync();

        await _fixture.PublishAsync(tenantId, new LeaveCreatedEto
        {
            TenantId = tenantId, ApplicantId = userId, Reason = "看病", BeginTime = DateTime.Now.AddHours(beginInHours), EndTime = DateTime.Now.AddHours(3)
        });

        Assert.Equal(expected, (await _fixture.GetAsync<Student>(tenantId, student.Id)).State);
    }

    [Fact]
    public async Task Leave_created_texts_the_applicant_and_each_primary_contact_once()
    {
        var (tenantId, userId, student, parent, secondary) = await SeedApplicantAsync();

        await _fixture.PublishAsync(tenantId, NewLeaveCreatedEto(tenantId, userId, null));

        // The args are name, reason, type, begin, end and duration, with the end being Begin + 2
        // h.
        const string args = "王小明|看病|病假|05/03 14:05|05/03 16:05|2小时0分钟";
        Assert.Equal(new[] { "945616|" + args }, _fixture.Sms(student.PhoneNumber));
        Assert.Equal(new[] { "184954|" + args }, _fixture.Sms(parent));
        // The non-primary contact gets nothing.
        Assert.Empty(_fixture.Sms(secondary));
        // The app id and signature come from the settings (their defaults here), not the module's options.
        Assert.EndsWith("\tYOUR_SMS_SDK_APP_ID\t星河学苑", _fixture.OutboxLines(parent).Single());
    }

    /// <summary>
    /// The cases are: the setting "false" sends nothing to anyone; a number already carrying "+86"
    /// still gets the normal 945616 text; and a leave with a closed time gets template 1647251
    /// instead.
    /// </summary>
    [Theory]
    [InlineData(false, false, "false", null)]
    [InlineData(false, true, null, "945616")]
    [InlineData(true, false, null, "1647251")]
    public async Task Leave_created_sms_rests_on_the_setting_the_number_and_the_auto_close(bool closed, bool withPrefix, string enabled, string expectedTemplate)
    {
        var phoneNumber = (withPrefix ? "+86" : "") + NewPhone();
        var (tenantId, userId, _, parent, _) = await SeedApplicantAsync(phoneNumber);
        const string key = "Settings:" + SchoolSettings.SmsSender.Enabled;

        // The setting is changed in the shared fixture's configuration, and the finally block
        // resets it to null so later tests see the default again.
        _fixture.Configuration[key] = enabled;
        try
        {
            await _fixture.PublishAsync(tenantId, NewLeaveCreatedEto(tenantId, userId, closed ? Begin.AddHours(1) : null));
        }
        finally
        {
            _fixture.Configuration[key] = null;
        }

        var sent = _fixture.Sms(phoneNumber);
        if (expectedTemplate == null)
        {
            Assert.Empty(sent);
            Assert.Empty(_fixture.Sms(parent));
        }
        else Assert.StartsWith(expectedTemplate + "|王小明|", Assert.Single(sent));
    }

    [Fact]
    public async Task Leave_extended_texts_the_applicant_and_primary_contacts()
    {
        var (tenantId, userId, student, parent, _) = await SeedApplicantAsync();

        await _fixture.PublishAsync(tenantId, new LeaveExtendedEto
        {
            TenantId = tenantId, ApplicantId = userId, Reason = "回家", LeaveTypeLocalizedName = "事假",
            BeginTime = Begin, EndTime = Begin.AddHours(2), ExtendedTime = Begin.AddDays(1), DurationLocalizedName = "1天"
        });

        // The time fields are the old end (16:05) and the new ExtendedTime (a day after Begin),
        // not BeginTime.
        const string args = "王小明|回家|事假|05/03 16:05|05/04 14:05|1天";
        Assert.Equal(new[] { "947836|" + args }, _fixture.Sms(student.PhoneNumber));
        Assert.Equal(new[] { "215393|" + args }, _fixture.Sms(parent));
    }

    [Fact]
    public async Task Leave_completed_texts_the_applicant_and_primary_contacts()
    {
        var (tenantId, userId, student, parent, _) = await SeedApplicantAsync();

        await _fixture.PublishAsync(tenantId, new LeaveCompletedEto
        {
            TenantId = tenantId, ApplicantId = userId, Number = "QJ0001", Reason = "回家", LeaveTypeLocalizedName = "事假",
            BeginTime = Begin, EndTime = Begin.AddHours(2), CompletedTime = Begin.AddMinutes(90), ActualDurationLocalizedName = "1小时30分钟"
        });

        // 15:35 is CompletedTime, Begin + 90 min. The applicant's args include the leave number;
        // the contact's args leave it out and put the time before the reason.
        Assert.Equal(new[] { "947840|王小明|QJ0001|回家|事假|05/03 15:35|1小时30分钟" }, _fixture.Sms(student.PhoneNumber));
        Assert.Equal(new[] { "323868|王小明|05/03 15:35|回家|事假|1小时30分钟" }, _fixture.Sms(parent));
    }

    [Fact]
    public async Task Leave_overdue_texts_the_applicant_class_advisers_and_approvers()
    {
        // leaveId links the Approver row to the event; no Leave row is seeded for it.
        Guid classId = Guid.NewGuid(), leaveId = Guid.NewGuid();
        var (tenantId, userId, student, parent, _) = await SeedApplicantAsync(classId: classId);
        string adviser = NewPhone(), teacher = NewPhone(), approver = NewPhone();
        await _fixture.SeedAsync(tenantId, () =>
        {
            var adviserStaff = new Staff(Guid.NewGuid(), null, null, "李老师", Gender.Female, false, phoneNumber: adviser);
            var teacherStaff = new Staff(Guid.NewGuid(), null, null, "赵老师", Gender.Male, false, phoneNumber: teacher);
            var approverUser = new IdentityUser(Guid.NewGuid(), "approver" + approver, null, tenantId);
            approverUser.SetPhoneNumber(approver);
            return new object[]
            {
                new Class(classId, "一班", "C1", "一班", null, true, 0), adviserStaff, teacherStaff, approverUser,
                new ClassStaff(Guid.NewGuid(), classId, adviserStaff.Id, true, false, false, 0),
                new ClassStaff(Guid.NewGuid(), classId, teacherStaff.Id, false, true, false, 1),
                new Approver(Guid.NewGuid(), ApprovalType.Leave, ApprovalStatus.Approved, null, null, leaveId, approverUser.Id)
            };
        });

        // Only the applicant, the adviser and the approver get the 701794 or 188575 texts; the
        // parent, a primary contact, gets nothing here.
        await _fixture.PublishAsync(tenantId, new LeaveOverdueEto
        {
            TenantId = tenantId, ApplicantId = userId, LeaveId = leaveId, Reason = "回家", BeginTime = Begin, EndTime = Begin.AddHours(2)
        });

        // Hours and points come from the deduction settings' defaults.
        const string args = "王小明|回家|05/03 16:05|1|1";
        Assert.Equal(new[] { "701794|" + args }, _fixture.Sms(student.PhoneNumber));
        Assert.Equal(new[] { "188575|" + args }, _fixture.Sms(adviser));
        Assert.Equal(new[] { "188575|" + args }, _fixture.Sms(approver));
        Assert.Empty(_fixture.Sms(teacher));
        Assert.Empty(_fixture.Sms(parent));
    }

    [Fact]
    public async Task Leave_upcoming_overdue_texts_only_the_applicant()
    {
        var (tenantId, userId, student, parent, _) = await SeedApplicantAsync();

        await _fixture.PublishAsync(tenantId, new LeaveUpcomingOverdueEto
        {
            TenantId = tenantId, ApplicantId = userId, Reason = "看病", LeaveTypeLocalizedName = "病假",
            BeginTime = Begin, EndTime = Begin.AddHours(2), DurationLocalizedName = "2小时0分钟"
        });

        // The parameter order differs from the created text: the times come before the reason and
        // the type.
        Assert.Equal(new[] { "945617|王小明|05/03 14:05|05/03 16:05|看病|病假|2小时0分钟" }, _fixture.Sms(student.PhoneNumber));
        Assert.Empty(_fixture.Sms(parent));
    }

    private static LeaveCreatedEto NewLeaveCreatedEto(Guid tenantId, Guid userId, DateTime? closedTime) => new()
    {
        TenantId = tenantId, ApplicantId = userId, Reason = "看病", LeaveType = LeaveType.Sick, LeaveTypeLocalizedName = "病假",
        BeginTime = Begin, EndTime = Begin.AddHours(2), DurationLocalizedName = "2小时0分钟", ClosedTime = closedTime
    };
}
