/*
 * Seeds two students linked to app users, one of them inactive, plus reward point history rows for
 * both users. It then triggers PointsBalanceSyncWorker once and polls until the active student's
 * balance is filled in.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Xunit;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Students;

namespace Zaltavan.School.Background;

[Collection(SchoolCollection.Name)]
public class PointsBalanceSyncTests
{
    private readonly SchoolFixture _fixture;

    public PointsBalanceSyncTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Worker_copies_the_reward_points_balance_into_each_active_user_linked_student()
    {
        var tenantId = await BackgroundData.NewTenantAsync(_fixture);
        var (activeUser, inactiveUser) = (Guid.NewGuid(), Guid.NewGuid());
        Student active = null, inactive = null;
        await _fixture.WithUnitOfWorkAsync(tenantId, async sp =>
        {
            await sp.GetRequiredService<IStudentRepository>().InsertManyAsync(new[]
                { active = SchoolFixture.NewStudent("赵小东", appUserId: activeUser), inactive = SchoolFixture.NewStudent("钱小西", appUserId: inactiveUser, isActive: false) });
            var histories = sp.GetRequiredService<IRewardPointsHistoryRepository>();
            // The active user's rows sum to 30 + 20 - 5 = 45. The inactive student's 10 must not
            // be copied.
            foreach (var (user, points) in new[] { (activeUser, 30), (activeUser, 20), (activeUser, -5), (inactiveUser, 10) })
                await histories.InsertAsync(new RewardPointsHistory(Guid.NewGuid(), points, 0, "", DateTime.Now.AddDays(-1), RewardPointType.Standard)
                    { TenantId = tenantId, AppUserId = user });
        });

        await _fixture.Scheduler.TriggerJob(new JobKey("PointsBalanceSyncWorker"));

        var balances = await BackgroundData.PollAsync(() => _fixture.WithUnitOfWorkAsync(tenantId, async sp =>
        {
            var students = sp.GetRequiredService<IStudentRepository>();
            return ((await students.GetAsync(active.Id)).PointsBalance, (await students.GetAsync(inactive.Id)).PointsBalance);
        }), b => b.Item1 != null);
        Assert.Equal((45, (int?)null), balances);
    }
}
