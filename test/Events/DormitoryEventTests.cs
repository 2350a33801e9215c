/*
 * Publishes dormitory and leave-school events through the distributed event bus inside a unit of
 * work, then reads the rows back to see what the handlers changed. The first test moves one bunk
 * through three BunkUserChangedEto events: first assigned, then handed to another student, then
 * emptied. After each event, the room state and the students' bunk and room ids must follow.
 * SeedBoarderAsync gives the two leave-school tests a checked-in student with a bunk and a primary
 * contact. Expected SMS lines come from the outbox as "template|args".
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Approvals;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;
using Zaltavan.School.Students;
using static Zaltavan.School.Events.EventTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Events;

[Collection(SchoolCollection.Name)]
public class DormitoryEventTests
{
    /// <summary>
    /// The day counts and the "yyyy/MM/dd" field in the expected SMS args are measured from this
    /// check-in date.
    /// </summary>
    private static readonly DateTime CheckIn = new(2024, 9, 1);
    private readonly SchoolFixture _fixture;

    public DormitoryEventTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Bunk_user_changed_sets_the_room_state_and_the_students_bunk()
    {
        var tenantId = Guid.NewGuid();
        var userId = Guid.NewGuid();
        Room room = null;
        Bunk bunk = null;
        Student student = null;
        await _fixture.SeedAsync(tenantId, () =>
        {
            // The room is seeded Vacant, so the first event must be what turns it Occupied.
            room = new Room(Guid.NewGuid(), "101", "", 1, 4, RoomStatus.Vacant, RoomUsageType.Dormitory);
            bunk = new Bunk(Guid.NewGuid(), "1", "1号床", null, BunkStatus.Using, userId) { RoomId = room.Id };
            student = NewStudent("王小明", NewPhone(), userId);
            return new object[] { room, bunk, student };
        });

        await _fixture.PublishAsync(tenantId, new BunkUserChangedEto { TenantId = tenantId, UserId = userId, BunkId = bunk.Id, RoomId = room.Id });

        Assert.Equal(RoomStatus.Occupied, (await _fixture.GetAsync<Room>(tenantId, room.Id)).State);
        student = await _fixture.GetAsync<Student>(tenantId, student.Id);
        Assert.Equal((bunk.Id, room.Id), (student.BunkId, student.DormitoryRoomId));

        // The bed moves to another student and leaves the first one.
        var otherUserId = Guid.NewGuid();
        Student other = null;
        await _fixture.SeedAsync(tenantId, () => new object[] { other = NewStudent("李小红", NewPhone(), otherUserId) });
        // PreviousUserId names the student whose bunk and room ids must be cleared, while UserId
        // names the student who receives them.
        await _fixture.PublishAsync(tenantId, new BunkUserChangedEto { TenantId = tenantId, UserId = otherUserId, PreviousUserId = userId, BunkId = bunk.Id, RoomId = room.Id });

        student = await _fixture.GetAsync<Student>(tenantId, student.Id);
        other = await _fixture.GetAsync<Student>(tenantId, other.Id);
        Assert.Equal(((Guid?)null, (Guid?)null, (Guid?)bunk.Id, (Guid?)room.Id), (student.BunkId, student.DormitoryRoomId, other.BunkId, other.DormitoryRoomId));

        // The bed is emptied: no bunk of the room is in use any more.
        await _fixture.WithUnitOfWorkAsync(tenantId, async sp =>
        {
            var bunks = sp.GetRequiredService<IRepository<Bunk, Guid>>();
            var emptied = await bunks.GetAsync(bunk.Id);
            // The emptied bunk is saved in its own unit of work before publishing, so the handler
            // reads it already free.
            emptied.UserId = null;
            emptied.State = BunkStatus.NotAssigned;
            await bunks.UpdateAsync(emptied);
        });
        // The event has no UserId, so only the previous holder is cleared and nobody is assigned.
        await _fixture.PublishAsync(tenantId, new BunkUserChangedEto { TenantId = tenantId, PreviousUserId = otherUserId, BunkId = bunk.Id, RoomId = room.Id });

        Assert.Equal(RoomStatus.Vacant, (await _fixture.GetAsync<Room>(tenantId, room.Id)).State);
        other = await _fixture.GetAsync<Student>(tenantId, other.Id);
        Assert.Equal(((Guid?)null, (Guid?)null), (other.BunkId, other.DormitoryRoomId));
    }

    private async Task<(Guid TenantId, Student Student, Bunk Bunk, string Parent)> SeedBoarderAsync()
    {
        var tenantId = Guid.NewGuid();
        var userId = Guid.NewGuid();
        var parent = NewPhone();
        Student student = null;
        Bunk bunk = null;
        await _fixture.SeedAsync(tenantId, () =>
        {
            student = NewStudent("王小明", NewPhone(), userId, CheckIn);
            bunk = new Bunk(Guid.NewGuid(), "1", "1号床", null, BunkStatus.Using, userId, student.Id) { RoomId = Guid.NewGuid(), CheckinTime = CheckIn };
            return new object[] { student, bunk, NewContact(student.Id, parent) };
        });
        return (tenantId, student, bunk, parent);
    }

    [Fact]
    public async Task Leave_school_created_sets_the_student_frees_the_bed_and_texts_the_student_and_contacts()
    {
        var (tenantId, student, bunk, parent) = await SeedBoarderAsync();
        var checkout = new DateTime(2025, 1, 11, 8, 0, 0);

        await _fixture.PublishAsync(tenantId, new LeaveSchoolCreatedEto
        {
            TenantId = tenantId, StudentId = student.Id, LeaveSchoolType = LeaveSchoolType.Graduation, CheckoutTime = checkout,
            IsSetStudentInactive = true, IsSendSmsToApplicant = true, IsSendSmsToApplicantParents = true
        });

        var left = await _fixture.GetAsync<Student>(tenantId, student.Id);
        // Graduation sets the Graduation state. IsSetStudentInactive turns IsActive off, and the
        // checkout time is stored as the student's check-out date.
        Assert.Equal((StudentStatus.Graduation, checkout, false), (left.State, left.CheckOutDate, left.IsActive));
        var freed = await _fixture.GetAsync<Bunk>(tenantId, bunk.Id);
        Assert.Equal(BunkStatus.InUse, freed.State);
        Assert.True(freed.UserId == null && freed.StudentId == null && freed.CheckinTime == null);
        // 132 whole days of study; the checkout lies in the past, so contacts get the "left" template.
        Assert.Equal(new[] { "499929|王小明|2024/09/01|132" }, _fixture.Sms(student.PhoneNumber));
        Assert.Equal(new[] { "1209747|王小明|2024/09/01|132|王小明|01/11" }, _fixture.Sms(parent));
    }

    [Fact]
    public async Task Leave_school_updated_with_a_future_checkout_texts_contacts_that_the_student_is_leaving()
    {
        var (tenantId, student, bunk, parent) = await SeedBoarderAsync();
        // A checkout three days ahead makes the contacts get template 500163 instead of 1209747,
        // which the past-checkout test expects.
        var checkout = DateTime.Today.AddDays(3);

        await _fixture.PublishAsync(tenantId, new LeaveSchoolUpdatedEto
        {
            TenantId = tenantId, StudentId = student.Id, LeaveSchoolType = LeaveSchoolType.SeekMedicalAttention, CheckoutTime = checkout,
            IsSendSmsToApplicantParents = true
        });

        var left = await _fixture.GetAsync<Student>(tenantId, student.Id);
        // SeekMedicalAttention maps to Hospitalization. IsActive stays true because
        // IsSetStudentInactive is not set.
        Assert.Equal((StudentStatus.Hospitalization, checkout, true), (left.State, left.CheckOutDate, left.IsActive));
        Assert.Null((await _fixture.GetAsync<Bunk>(tenantId, bunk.Id)).UserId);
        // IsSendSmsToApplicant is left false, so the student gets no text, only the contact does.
        Assert.Empty(_fixture.Sms(student.PhoneNumber));
        // TimeSpan.Days counts whole days from check-in midnight to the checkout; for example, a
        // checkout 40 days after check-in gives 40.
        var days = (checkout - CheckIn).Days;
        Assert.Equal(new[] { $"500163|王小明|2024/09/01|{days}|王小明|{checkout:MM/dd}" }, _fixture.Sms(parent));
    }
}
