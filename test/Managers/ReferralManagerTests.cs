/*
 * Tests for the referral and referral-settlement managers, each running under the test's own
 * tenant. Rows are inserted in one unit of work, the manager is called in another, and results are
 * read back afterwards. The tests check that a settlement state change only reaches a referral of
 * the given tenant, that settlement serial numbers continue or restart by month, that a missing
 * category is rejected, and that the cumulative amount counts only completed settlements.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Timing;
using Xunit;
using Zaltavan.School.Referrals;

namespace Zaltavan.School.Managers;

[Collection(SchoolCollection.Name)]
public class ReferralManagerTests : ManagerTestBase
{
    public ReferralManagerTests(SchoolFixture fixture) : base(fixture) { }

    /// <summary>
    /// Every referral starts as NotSettled, which the first test treats as the untouched state.
    /// </summary>
    private static Referral NewReferral() =>
        new(Guid.NewGuid(), "kr", 0, 0, 1, ProgressStatus.InProgress, 0.1, 1, 100, "r", ReferralType.Student, SettlementStatus.NotSettled);

    /// <summary>
    /// Settlements default to Pending with no amount, and the referral link is set through the
    /// initializer rather than the constructor.
    /// </summary>
    private static ReferralSettlement NewSettlement(Guid referralId, string number, PaymentStatus state = PaymentStatus.Pending, decimal? amount = null) =>
        new(Guid.NewGuid(), number, state, "", amount) { ReferralId = referralId };

    [Fact]
    public async Task UpdateSettlementStateAsync_sets_the_state_of_the_referral_in_the_tenant()
    {
        var referral = await InUow(sp => Insert(sp, NewReferral()));

        // With a random tenant id the referral must not be found, so its state stays NotSettled.
        await Call<IReferralManager>(m => m.UpdateSettlementStateAsync(Guid.NewGuid(), referral.Id, SettlementStatus.Closed));
        Assert.Equal(SettlementStatus.NotSettled, (await GetAsync<Referral>(referral.Id)).SettlementState);

        await Call<IReferralManager>(m => m.UpdateSettlementStateAsync(TenantId, referral.Id, SettlementStatus.SettledInFull));
        // An unknown referral id is expected to complete without an exception and change nothing,
        // so the state set just before survives.
        await Call<IReferralManager>(m => m.UpdateSettlementStateAsync(TenantId, Guid.NewGuid(), SettlementStatus.Closed));
        Assert.Equal(SettlementStatus.SettledInFull, (await GetAsync<Referral>(referral.Id)).SettlementState);
    }

    /// <summary>"M" stands for the category code and this month's yyyyMM, "P" for the code and last month's; the newest settlement by creation time gives the sequence.</summary>
    [Theory]
    [InlineData(null, null, "M0000001")]
    [InlineData("M0000012", null, "M0000013")]
    [InlineData("P0000012", null, "M0000001")]
    [InlineData("M0000012", "M0000013", "M0000014")]
    public async Task GetNewSerialNumber_continues_the_month_skips_taken_numbers_and_restarts_in_a_new_month(string newest, string older, string expected)
    {
        // Uses the fixture's clock so the expected month prefix matches the one the manager
        // computes.
        var now = Fixture.Get<IClock>().Now;
        // For example, "M0000012" becomes "AB", then the current yyyyMM, then "0000012", and "P"
        // uses the previous month's yyyyMM.
        string Expand(string sn) => sn?.Replace("M", "AB" + now.ToString("yyyyMM")).Replace("P", "AB" + now.AddMonths(-1).ToString("yyyyMM"));
        var categoryId = await InUow(async sp =>
        {
            var referralId = (await Insert(sp, NewReferral())).Id;
            // The older settlement gets a creation time over a month back, so it never counts as
            // newest. In the last case it holds 0000013, so after the newest 0000012 the manager
            // must step past 13 to 14.
            if (older != null) await Insert(sp, NewSettlement(referralId, Expand(older)), now.AddMonths(-1).AddDays(-1));
            // A "P" number is dated last month, so the sequence restarts at 0000001; otherwise it
            // is dated a second ago to be the newest.
            if (newest != null) await Insert(sp, NewSettlement(referralId, Expand(newest)), newest.StartsWith("P") ? now.AddMonths(-1) : now.AddSeconds(-1));
            // The category code "AB" is the prefix that Expand puts in front of the month.
            return (await Insert(sp, new ReferralCategory(Guid.NewGuid(), "c", "c", "c", "AB", "", ReferralType.Student, true, 0))).Id;
        });

        Assert.Equal(Expand(expected), await Call<IReferralSettlementManager, string>(m => m.GetNewSerialNumber(TenantId, categoryId)));
        // The expanded number exists only when a newest settlement was inserted.
        Assert.Equal(newest != null, await Call<IReferralSettlementManager, bool>(m => m.IsExistingSerialNumber(TenantId, Expand(newest ?? "M0000012"))));
        // The same number is not found under a fresh tenant.
        Assert.False(await Call<IReferralSettlementManager, bool>(m => m.IsExistingSerialNumber(Guid.NewGuid(), Expand(newest ?? "M0000012"))));
    }

    [Fact]
    public async Task GetNewSerialNumber_needs_an_existing_category()
    {
        // Both a null category id and an unknown one are expected to raise UserFriendlyException.
        await Assert.ThrowsAsync<UserFriendlyException>(() => Call<IReferralSettlementManager, string>(m => m.GetNewSerialNumber(TenantId, null)));
        await Assert.ThrowsAsync<UserFriendlyException>(() => Call<IReferralSettlementManager, string>(m => m.GetNewSerialNumber(TenantId, Guid.NewGuid())));
    }

    [Fact]
    public async Task GetReferralCumulativeSettlementAmountAsync_sums_the_completed_settlements_of_the_referral()
    {
        var (referralId, emptyId) = await InUow(async sp =>
        {
            var (id, otherId) = ((await Insert(sp, NewReferral())).Id, (await Insert(sp, NewReferral())).Id);
            await Insert(sp, NewSettlement(id, "1", PaymentStatus.Completed, 100));
            await Insert(sp, NewSettlement(id, "2", PaymentStatus.Completed, 50.5m));
            // Pending and Cancelled rows are left out: 100 + 50.5 = 150.5.
            await Insert(sp, NewSettlement(id, "3", PaymentStatus.Pending, 1000));
            await Insert(sp, NewSettlement(id, "4", PaymentStatus.Cancelled, 2000));
            await Insert(sp, NewSettlement(otherId, "5", PaymentStatus.Pending, 10));
            return (id, otherId);
        });

        Assert.Equal(150.5m, await Call<IReferralSettlementManager, decimal>(m => m.GetReferralCumulativeSettlementAmountAsync(TenantId, referralId)));
        // The second referral has only a pending settlement, so its sum is 0.
        Assert.Equal(0m, await Call<IReferralSettlementManager, decimal>(m => m.GetReferralCumulativeSettlementAmountAsync(TenantId, emptyId)));
    }
}
