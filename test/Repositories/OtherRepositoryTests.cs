/*
 * Seeds tenant A with follow-up lookups, a student, two follows, a comment, a contact person, a
 * reward points row, an attachment, a grade and a school unit. It then queries each repository in
 * one tenant A unit of work for filtered lists, counts and navigation reads. Tenant B holds copies
 * of a follow and a points row that match the text filters, so each count also checks tenant
 * isolation. Seeding runs in two steps because the follow needs the ids of lookups that are made
 * in the first step.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Zaltavan.School.Attachments;
using Zaltavan.School.Contacts;
using Zaltavan.School.Follows;
using Zaltavan.School.Grades;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Schools;
using static Zaltavan.School.Repositories.RepositoryTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Repositories;

[Collection(SchoolCollection.Name)]
public class OtherRepositoryTests
{
    private readonly SchoolFixture _fixture;

    public OtherRepositoryTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Follows_contacts_points_and_lookups_are_listed_counted_and_read_with_their_related_rows()
    {
        Guid tenantA = Guid.NewGuid(), tenantB = Guid.NewGuid();
        Guid studentId = Guid.NewGuid(), followId = Guid.NewGuid();
        Guid commentId = Guid.NewGuid(), contactId = Guid.NewGuid(), pointsId = Guid.NewGuid(), ownerId = Guid.NewGuid();
        var day = new DateTime(2024, 6, 1, 10, 0, 0);
        FollowUpWay way = null;
        FollowStatus status = null;
        // SeedAsync calls the lambda inside its unit of work, so way and status are assigned
        // during this await, and their Id values are read only after it.
        await _fixture.SeedAsync(tenantA, () => new object[] { way = new FollowUpWay { Name = "Phone", DisplayOrder = 1 }, status = new FollowStatus { Name = "Interested", IsPreSelected = true, DisplayOrder = 1 } });
        Guid wayId = way.Id, statusId = status.Id;
        await _fixture.SeedAsync(tenantA, () => new object[]
        {
            NewStudent("Zhang Wei", id: studentId),
            new Follow(followId, "called the mother", day, "web form", default, default, day.AddDays(7)) { FollowUpWayId = wayId, FollowStatusId = statusId, StudentId = studentId },
            new Follow(Guid.NewGuid(), "called again", day.AddDays(1), "web form", default, default),
            new Comment(commentId, "Note", "call back next week") { FollowId = followId },
            new ContactPerson(contactId, "Mei", "Zhang", "Zhang Mei", default, "13800000000", null, true, 1) { StudentId = studentId },
            new RewardPointsHistory(pointsId, 20, 0m, "signed up", day, default) { AppUserId = Guid.NewGuid() },
            new Attachment(Guid.NewGuid(), "id-card.png", null, "Student", ownerId, null, Guid.NewGuid(), "image/png", 1),
            new Grade(Guid.NewGuid(), "Grade 1", "G1", null, "First grade", day, day.AddYears(1)),
            new SchoolUnit(Guid.NewGuid(), "Main", "Main campus", null, 1),
        });
        await _fixture.SeedAsync(tenantB, () => new object[]
        {
            new Follow(Guid.NewGuid(), "called the mother", day, "web form", default, default),
            new RewardPointsHistory(Guid.NewGuid(), 20, 0m, "signed up", day, default),
        });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            var follows = sp.R<IFollowRepository>();
            var follow = Assert.Single(await follows.GetListWithNavigationPropertiesAsync(studentId: studentId));
            Assert.Equal(("Phone", "Interested", "Zhang Wei"), (follow.FollowUpWay.Name, follow.FollowStatus.Name, follow.Student.Name));
            // No user id was given to this follow, so its user navigation stays null.
            Assert.Null(follow.AppUser);
            Assert.Equal(2, await follows.GetCountAsync(filterText: "called"));
            // Only the first follow has a next follow-up time (day plus 7 days), so the inclusive
            // lower bound of day, together with the status id, leaves exactly that one.
            Assert.Equal(1, await follows.GetCountAsync(followStatusId: statusId, nextFollowUpTimeMin: day));
            // The source filter matches "web" inside "web form" on both tenant A follows.
            Assert.Equal(2, (await follows.GetListAsync(source: "web")).Count);

            var comment = await sp.R<ICommentRepository>().GetWithNavigationPropertiesAsync(commentId);
            Assert.Equal("called the mother", comment.Follow.Record);
            Assert.Equal(1, await sp.R<ICommentRepository>().GetCountAsync(filterText: "back", followId: followId));

            var contact = Assert.Single(await sp.R<IContactPersonRepository>().GetListWithNavigationPropertiesAsync(studentId: studentId, isPrimary: true));
            Assert.Equal(("Zhang Mei", "Zhang Wei"), (contact.ContactPerson.FullName, contact.Student.Name));

            var points = sp.R<IRewardPointsHistoryRepository>();
            Assert.Null((await points.GetWithNavigationPropertiesAsync(pointsId)).AppUser); // the user row is missing
            Assert.Equal(1, await points.GetCountAsync(filterText: "signed"));

            // The attachment is found by its entity type and entity id pair, and ownerId is a
            // plain value here, not the id of a stored row.
            Assert.Equal(1, await sp.R<IAttachmentRepository>().GetCountAsync(entityType: "Student", entityId: ownerId));
            Assert.Single(await sp.R<IGradeRepository>().GetListAsync(filterText: "First", beginTimeMin: day));
            // The full name filter matches inside "Main campus".
            Assert.Single(await sp.R<ISchoolUnitRepository>().GetListAsync(fullName: "campus"));
        });
    }
}
