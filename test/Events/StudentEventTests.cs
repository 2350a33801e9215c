/*
 * Publishes student events into a fresh tenant and checks the texts the handlers send, read back
 * per phone number through the fixture, plus the balance stored on the student. Each expected text
 * is one pipe-joined string whose leading field differs with the template chosen.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Zaltavan.School.Notifications;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Students;
using static Zaltavan.School.Events.EventTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Events;

[Collection(SchoolCollection.Name)]
public class StudentEventTests
{
    private readonly SchoolFixture _fixture;

    public StudentEventTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Student_created_or_updated_texts_the_student_with_the_template_of_its_check_in_date()
    {
        var tenantId = Guid.NewGuid();
        Student checkedIn = null, notCheckedIn = null;
        // Only the first student gets a check-in date. The second is sent through the updated
        // event, so one test covers both event kinds.
        await _fixture.SeedAsync(tenantId, () => new object[]
        {
            checkedIn = NewStudent("王小明", NewPhone(), checkInDate: new DateTime(2024, 9, 1)),
            notCheckedIn = NewStudent("李小红", NewPhone())
        });

        await _fixture.PublishAsync(tenantId, new StudentCreatedEto
        {
            TenantId = tenantId, TenantName = "星河学苑", StudentId = checkedIn.Id, FullName = "王小明", IsSendSms = true, PhoneNumber = checkedIn.PhoneNumber
        });
        await _fixture.PublishAsync(tenantId, new StudentUpdatedEto
        {
            TenantId = tenantId, TenantName = "星河学苑", StudentId = notCheckedIn.Id, FullName = "李小红", IsSendSms = true, PhoneNumber = notCheckedIn.PhoneNumber
        });

        // With a check-in date, the text carries it as yyyy-MM-dd between the name and the tenant
        // name. Without one, the date field is dropped and the leading field differs.
        Assert.Equal(new[] { "929672|王小明|2024-09-01|星河学苑" }, _fixture.Sms(checkedIn.PhoneNumber));
        Assert.Equal(new[] { "928799|李小红|星河学苑" }, _fixture.Sms(notCheckedIn.PhoneNumber));
    }

    [Fact]
    public async Task Follow_created_texts_the_primary_contacts()
    {
        var tenantId = Guid.NewGuid();
        string parent = NewPhone(), secondary = NewPhone();
        Student student = null;
        await _fixture.SeedAsync(tenantId, () =>
        {
            student = NewStudent("王小明", NewPhone());
            // The contact built with false as its third argument is the one that must get no text,
            // and the student's own phone gets none either.
            return new object[] { student, NewContact(student.Id, parent), NewContact(student.Id, secondary, false) };
        });

        await _fixture.PublishAsync(tenantId, new FollowCreatedEto
        {
            TenantId = tenantId, StudentId = student.Id, IsSendSmsToParents = true, FollowStatusName = "已联系", Record = "电话沟通"
        });

        // Only the start of the text is fixed; whatever follows the record is not checked.
        Assert.StartsWith("1098980|王小明|已联系|电话沟通|", Assert.Single(_fixture.Sms(parent)));
        Assert.Empty(_fixture.Sms(secondary));
        Assert.Empty(_fixture.Sms(student.PhoneNumber));
    }

    [Fact]
    public async Task Reward_points_updated_sets_the_students_balance_and_texts_the_change()
    {
        var tenantId = Guid.NewGuid();
        var userId = Guid.NewGuid();
        Student student = null;
        await _fixture.SeedAsync(tenantId, () => new object[] { student = NewStudent("王小明", NewPhone(), userId) });

        await _fixture.PublishAsync(tenantId, new RewardPointsUpdatedEto
        {
            TenantId = tenantId, UserId = userId, Points = 5, PointsBalance = 105, Message = "按时返校", UpdatedTime = new DateTime(2025, 3, 1, 8, 30, 0)
        });

        // The stored balance is the event's PointsBalance of 105 as sent, not the 5 points added
        // to something. The text writes the time as yyyy-MM-dd HH:mm:ss, appends +5积分 to the
        // message and ends with the balance.
        Assert.Equal(105, (await _fixture.GetAsync<Student>(tenantId, student.Id)).PointsBalance);
        // A student without a serial number is sent as nine zeros.
        Assert.Equal(new[] { "685507|王小明|000000000|2025-03-01 08:30:00|按时返校+5积分|105" }, _fixture.Sms(student.PhoneNumber));
    }
}
