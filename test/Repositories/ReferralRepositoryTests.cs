/*
 * Seeds tenant A with a referral category, a student, a referral tied to both, and a walk-in
 * referral with no student, category or user. It also adds a settlement with one note. It then
 * checks lists, counts and joins of the referral, settlement and note repositories as tenant A.
 * Tenant B gets a referral and a settlement that share the description and the settlement number,
 * and the tenant A counts must leave them out.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Zaltavan.School.Referrals;
using static Zaltavan.School.Repositories.RepositoryTestData;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Repositories;

[Collection(SchoolCollection.Name)]
public class ReferralRepositoryTests
{
    private readonly SchoolFixture _fixture;

    public ReferralRepositoryTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Referrals_and_settlements_are_listed_counted_and_read_with_their_related_rows()
    {
        Guid tenantA = Guid.NewGuid(), tenantB = Guid.NewGuid();
        Guid categoryId = Guid.NewGuid(), studentId = Guid.NewGuid(), referralId = Guid.NewGuid(), settlementId = Guid.NewGuid(), noteId = Guid.NewGuid();
        var day = new DateTime(2024, 4, 1);
        await _fixture.SeedAsync(tenantA, () => new object[]
        {
            new ReferralCategory(categoryId, "Friend", "fr", "Bring a friend", "F1", null, default, true, 1),
            NewStudent("Zhang Wei", id: studentId),
            new Referral(referralId, 100m, day, 2.5f, studentId, "came with Li", null, categoryId, default, "Spring referral"),
            new Referral(Guid.NewGuid(), 50m, day, 1f, null, null, null, null, default, "Spring walk-in"),
            new ReferralSettlement(settlementId, 100m, "JS20240401001", default, null, referralId),
            new ReferralSettlementNote(noteId, "paid in cash") { ReferralSettlementId = settlementId },
        });
        // Kept so that the tenant B settlement can reference a referral stored in the same tenant.
        var otherReferralId = Guid.NewGuid();
        await _fixture.SeedAsync(tenantB, () => new object[]
        {
            new Referral(otherReferralId, 100m, day, 1f, null, null, null, null, default, "Spring referral"),
            new ReferralSettlement(Guid.NewGuid(), 100m, "JS20240401001", default, null, otherReferralId),
        });

        await _fixture.WithUnitOfWorkAsync(tenantA, async sp =>
        {
            var referrals = sp.R<IReferralRepository>();
            var referral = Assert.Single(await referrals.GetListWithNavigationPropertiesAsync(studentId: studentId));
            Assert.Equal(("Zhang Wei", "Friend"), (referral.Student.Name, referral.ReferralCategory.Name));
            Assert.Null(referral.AppUser);
            Assert.Equal(1, await referrals.GetCountAsync(referralCategoryId: categoryId));
            Assert.Equal(2, await referrals.GetCountAsync(filterText: "Spring"));
            // Both bounds are inclusive: the referrals carry basic amounts 100 and 50 and points
            // 2.5 and 1, and a min of 50 with a max of 2.5 keeps both.
            Assert.Equal(2, (await referrals.GetListAsync(basicAmountMin: 50m, pointMax: 2.5)).Count);
            // The walk-in row is still listed although its student id is null; only the joined
            // student comes back null.
            Assert.Null((await referrals.GetListWithNavigationPropertiesAsync(filterText: "walk-in"))[0].Student);

            var settlements = sp.R<IReferralSettlementRepository>();
            Assert.Equal(referralId, (await settlements.GetWithNavigationPropertiesAsync(settlementId)).Referral.Id);
            // Equal min and max bounds of 100 still match the settlement of exactly 100.
            Assert.Equal(1, await settlements.GetCountAsync(referralId: referralId, settlementAmountMin: 100m, settlementAmountMax: 100m));

            var notes = sp.R<IReferralSettlementNoteRepository>();
            var note = Assert.Single(await notes.GetListWithNavigationPropertiesAsync(referralSettlementId: settlementId));
            // The note's navigation row is the tenant A settlement, reached through the note's
            // foreign key.
            Assert.Equal("JS20240401001", note.ReferralSettlement.SettlementNumber);
            Assert.Equal(1, await notes.GetCountAsync(filterText: "cash"));
        });
    }
}
