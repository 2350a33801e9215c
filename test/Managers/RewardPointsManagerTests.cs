/*
 * Tests for the reward points manager, which adds point history entries for a user and tenant and
 * computes balances from them. Every entry goes through the manager in its own unit of work under
 * the test's tenant. Settings are written into the fixture's configuration for one test only and
 * cleared afterwards. The checks cover the balance stored on each entry, which entries count
 * toward the balance, the activation delay for earned points, and the per-order cap.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Timing;
using Xunit;
using Zaltavan.School.RewardPoints;

namespace Zaltavan.School.Managers;

[Collection(SchoolCollection.Name)]
public class RewardPointsManagerTests : ManagerTestBase
{
    private readonly Guid _userId = Guid.NewGuid();

    public RewardPointsManagerTests(SchoolFixture fixture) : base(fixture) { }

    /// <summary>
    /// Defaults to the test's user and tenant. Overriding either places the entry outside what
    /// Balance reads.
    /// </summary>
    private Task<Guid> Add(int points, decimal usedAmount = 0, DateTime? activatingDate = null, DateTime? endDate = null, Guid? userId = null, Guid? tenantId = null)
        => Call<IRewardPointsManager, Guid>(m => m.AddRewardPointsHistoryEntryAsync(tenantId ?? TenantId, userId ?? _userId, points, "msg", usedAmount,
            activatingDate: activatingDate, endDate: endDate));

    /// <summary>
    /// No tenant is passed, so the balance depends on the current tenant of the unit of work.
    /// </summary>
    private Task<int> Balance() => Call<IRewardPointsManager, int>(m => m.GetRewardPointsBalanceAsync(_userId));

    private async Task WithSettings(Func<Task> action, params (string Name, string Value)[] settings)
    {
        // Keys take the form "Settings:" plus the name. The finally block resets them to null even
        // when the action fails, so other tests on the shared fixture do not see them.
        foreach (var s in settings) Fixture.Configuration["Settings:" + s.Name] = s.Value;
        try { await action(); }
        finally { foreach (var s in settings) Fixture.Configuration["Settings:" + s.Name] = null; }
    }

    [Fact]
    public async Task Added_entries_carry_the_balance_after_them_and_make_up_the_balance()
    {
        var id = await Add(100);
        await Add(-30, usedAmount: 3m);

        var entry = await GetAsync<RewardPointsHistory>(id);
        Assert.Equal((TenantId, _userId, 100, 100, "msg"), (entry.TenantId, entry.AppUserId, entry.Points, entry.PointsBalance, entry.Message));
        Assert.True(entry.CreatedOnTime <= DateTime.Now);
        // 100 earned minus 30 spent gives 70.
        Assert.Equal(70, await Balance());
    }

    [Fact]
    public async Task Balance_counts_only_active_entries_of_the_user_in_the_current_tenant()
    {
        var now = Fixture.Get<IClock>().Now;
        await Add(5);
        await Add(7, endDate: now.AddDays(1));
        await Add(1000, activatingDate: now.AddHours(1));
        await Add(2000, activatingDate: now.AddDays(-10), endDate: now.AddDays(-1));
        await Add(4000, userId: Guid.NewGuid());
        await Add(8000, tenantId: Guid.NewGuid());

        // Only 5 (no dates) and 7 (ending tomorrow) are active: 12. The 1000 activates in an hour,
        // the 2000 ended yesterday, and the rest belong to another user or tenant.
        Assert.Equal(12, await Balance());
    }

    [Theory]
    [InlineData("2", "1", 2)]
    [InlineData("3", "2", 72)]
    public async Task Earned_points_activate_after_the_configured_delay_and_spent_points_at_once(string delay, string periodId, int hours)
    {
        // The expected hours imply that period id 1 counts hours (2 → 2) and period id 2 counts
        // days (3 → 72).
        await WithSettings(async () =>
        {
            var before = Fixture.Get<IClock>().Now;
            var earned = await GetAsync<RewardPointsHistory>(await Add(10));
            var spent = await GetAsync<RewardPointsHistory>(await Add(-4));

            // An earned entry's time is pushed forward by the delay. The window allows one second
            // early and one minute of run time.
            Assert.InRange(earned.CreatedOnTime, before.AddHours(hours).AddSeconds(-1), before.AddHours(hours).AddMinutes(1));
            Assert.InRange(spent.CreatedOnTime, before.AddSeconds(-1), before.AddMinutes(1));
            // The earned 10 is not active yet, so only the spent -4 counts.
            Assert.Equal(-4, await Balance());
        }, ("School.RewardPoints.ActivationDelay", delay), ("School.RewardPoints.ActivationDelayPeriodId", periodId));
    }

    [Theory]
    [InlineData("0", 120, 120)]
    [InlineData("50", 120, 50)]
    [InlineData("50", 30, 30)]
    public async Task Reduced_balance_applies_the_per_order_maximum(string maximum, int balance, int expected)
    {
        // "0" leaves 120 uncapped, "50" caps 120 at 50, and a balance of 30 under the cap is kept.
        await WithSettings(async () =>
            Assert.Equal(expected, await Call<IRewardPointsManager, int>(m => m.GetReducedPointsBalanceAsync(balance))),
            ("School.RewardPoints.MaximumRewardPointsToUsePerOrder", maximum));
    }
}
