/*
 * Seeds two tenants and checks, inside tenant A, the repositories for leaves, leave changes, leave
 * schools, approvers and approval records. The checks cover listing, counting with filters, and
 * reading with related rows. Tenant B holds a leave with the same number, so tenant filtering
 * shows up in the counts.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Identity;
using Xunit;
using Zaltavan.School.Approvals;
using static Zaltavan.School.Repositories.RepositoryTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Repositories;

[Collection(SchoolCollection.Name)]
public class ApprovalRepositoryTests
{
    private readonly SchoolFixture _fixture;

    public ApprovalRepositoryTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Leaves_and_approvals_are_listed_counted_and_read_with_their_related_rows()
    {
        Guid tenantA = Guid.NewGuid(), tenantB = Guid.NewGuid();
        Guid userId = Guid.NewGuid(), leaveId = Guid.NewGuid(), strayLeaveId = Guid.NewGuid(), studentId = Guid.NewGuid();
        Guid leaveSchoolId = Guid.NewGuid(), approverId = Guid.NewGuid(), recordId = Guid.NewGuid();
        var begin = new DateTime(2024, 3, 1, 8, 0, 0);
        // Each leave spans eight hours, and its last argument is six hours after the start, which
        // yields the actual duration of 6.
        Leave NewLeave(Guid id, string number, Guid applicantId) =>
            new(id, number, default, begin, begin.AddHours(8), 8, "sick", default, default, begin.AddHours(6)) { ApplicantId = applicantId };
        // Seeds one user, two leaves where only one belongs to that user, a change on the owned
        // leave, a student with a leave-school row, and an approver with an approval record.
        await _fixture.SeedAsync(tenantA, () => new object[]
        {
            new IdentityUser(userId, "zhangwei", "zhangwei@example.com", tenantA),
            NewLeave(leaveId, "QJ20240301001", userId),
            NewLeave(strayLeaveId, "QJ20240301002", Guid.NewGuid()),
            new LeaveChange(Guid.NewGuid(), default, default, begin) { LeaveId = leaveId },
            NewStudent("Zhang Wei", id: studentId),
            new LeaveSchool(leaveSchoolId, "LX20240301001", default, begin, default, "moving", "none", "8812") { StudentId = studentId },
            new Approver(approverId, default, default, "agreed", "step 1", leaveId, userId),
            new ApprovalRecord(recordId, "approved", "fine", approverId) { ApproverId = approverId },
        });
        // Same number as tenant A's first leave; it must not appear in tenant A's counts.
        await _fixture.SeedAsync(tenantB, () => new object[] { NewLeave(Guid.NewGuid(), "QJ20240301001", Guid.NewGuid()) });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            var leaves = sp.R<ILeaveRepository>();
            var own = Assert.Single(await leaves.GetListWithNavigationPropertiesAsync(applicantId: userId));
            Assert.Equal(("QJ20240301001", "zhangwei"), (own.Leave.Number, own.AppUser.UserName));
            Assert.Equal(6, own.ActualDuration, 3); // hours from the start to the close
            Assert.Equal(1, await leaves.GetCountAsync(applicantId: userId));
            // "QJ2024" matches both tenant-A leaves but not tenant B's.
            Assert.Equal(2, await leaves.GetCountAsync(filterText: "QJ2024"));
            Assert.Equal(2, (await leaves.GetListAsync(reason: "sick")).Count);
            Assert.Null((await leaves.GetWithNavigationPropertiesAsync(strayLeaveId)).AppUser); // the applicant row is missing

            var change = Assert.Single(await sp.R<ILeaveChangeRepository>().GetListWithNavigationPropertiesAsync(leaveId: leaveId));
            Assert.Equal("QJ20240301001", change.Leave.Number);

            var leaveSchools = sp.R<ILeaveSchoolRepository>();
            Assert.Equal("Zhang Wei", (await leaveSchools.GetWithNavigationPropertiesAsync(leaveSchoolId)).Student.Name);
            // The check code filter matches the partial "88" against "8812".
            Assert.Equal(1, await leaveSchools.GetCountAsync(studentId: studentId, checkCode: "88"));

            // The approver is tied to the leave id and resolves the seeded user.
            var approver = Assert.Single(await sp.R<IApproverRepository>().GetListWithNavigationPropertiesAsync(approvalId: leaveId));
            Assert.Equal("zhangwei", approver.AppUser.UserName);
            var record = await sp.R<IApprovalRecordRepository>().GetWithNavigationPropertiesAsync(recordId);
            // Both navigations resolve to the id the record was seeded with.
            Assert.Equal((approverId, approverId), (record.Approval.Id, record.Approver.Id));
            Assert.Equal(1, await sp.R<IApprovalRecordRepository>().GetCountAsync(filterText: "fine", approverId: approverId));
        });
    }
}
