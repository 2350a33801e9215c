/*
 * An xUnit integration test checks that starting the application builds the database schema, seeds
 * a "Standard" edition and schedules two Quartz jobs. Database checks run inside a unit of work
 * from the shared fixture, and the scheduler is checked after that block finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Saas.Editions;
using Xunit;
using Zaltavan.School.EntityFrameworkCore;

namespace Zaltavan.School;

/// <summary>
/// Tests in this xUnit collection share one SchoolFixture instance, which reaches the constructor.
/// </summary>
[Collection(SchoolCollection.Name)]
public class StartTests
{
    private readonly SchoolFixture _fixture;

    public StartTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Start_creates_the_schema_and_seeds_the_standard_edition()
    {
        await _fixture.WithUnitOfWorkAsync(null, async sp =>
        {
            var editions = await sp.GetRequiredService<IRepository<Edition, Guid>>().GetListAsync();
            Assert.Contains(editions, e => e.DisplayName == "Standard");

            // Takes the context from the current unit of work, so the raw query runs in that same
            // unit.
            var dbContext = sp.GetRequiredService<Volo.Abp.Uow.IUnitOfWorkManager>().Current.GetOrAddDbContext<SchoolDbContext>();
            // EF Core maps a scalar SqlQueryRaw result from a column named Value, hence the quoted
            // alias.
            var tables = await dbContext.Database.SqlQueryRaw<string>(
                "SELECT table_name AS \"Value\" FROM information_schema.tables WHERE table_schema = 'public'").ToListAsync();
            Assert.Contains(SchoolConsts.DbTablePrefix + "Students", tables);
            // This is a coarse check that many tables exist, not only Students.
            Assert.True(tables.Count > 40);
        });
        // Both workers are scheduled at start (their cron triggers are paused by the fixture).
        Assert.True(await _fixture.Scheduler.CheckExists(new Quartz.JobKey("LeaveStateCheckWorker")));
        Assert.True(await _fixture.Scheduler.CheckExists(new Quartz.JobKey("PointsBalanceSyncWorker")));
    }
}
