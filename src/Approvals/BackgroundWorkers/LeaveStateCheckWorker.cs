/*
 * Schedules a recurring Quartz job that, on each firing, enqueues one LeaveStateCheckJob per
 * tenant and one more for the host. The constructor builds the job and its cron trigger and
 * registers them only when the scheduler does not already hold a job with this key. Execute reads
 * the tenant list inside a new unit of work and hands each tenant id and the current time to the
 * background job manager, which runs the per-tenant work separately.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using System;
using System.Threading.Tasks;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.BackgroundJobs.Quartz;
using Volo.Abp.BackgroundWorkers.Quartz;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Timing;
using Volo.Abp.Uow;
using Volo.Saas.Tenants;

namespace Zaltavan.School.Approvals.BackgroundWorkers;

public class LeaveStateCheckWorker : QuartzBackgroundWorkerBase
{
    private readonly QuartzBackgroundJobManager _quartzBackgroundJobManager;
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IRepository<Tenant, Guid> _tenantRepository;
    private readonly IClock _clock;
    private readonly IAsyncQueryableExecuter _asyncExecuter;
    public LeaveStateCheckWorker(
        QuartzBackgroundJobManager quartzBackgroundJobManager,
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<Tenant, Guid> tenantRepository,
            IClock clock,
            IAsyncQueryableExecuter asyncExecuter)
    {
        _quartzBackgroundJobManager = quartzBackgroundJobManager;
        _unitOfWorkManager = unitOfWorkManager;
        _tenantRepository = tenantRepository;
        _clock = clock;
        _asyncExecuter = asyncExecuter;
        // The job key is the class name; the CheckExists test in ScheduleJob uses it so a restart
        // does not schedule the job twice.
        JobDetail = JobBuilder.Create<LeaveStateCheckWorker>()
            .WithIdentity(nameof(LeaveStateCheckWorker))
            .Build();
        // Quartz cron fields are seconds, minutes, hours, day of month, month and day of week.
        // This trigger fires at second 0 every 30 minutes from 08:00 through 23:30, every day.
        Trigger = TriggerBuilder.Create()
            .WithIdentity(nameof(LeaveStateCheckWorker))
            .StartNow()
            .WithCronSchedule(cronExpression: "0 0/30 8-23 * * ?")
            .Build();
        ScheduleJob = async scheduler =>
        {
            if (!await scheduler.CheckExists(JobDetail.Key))
            {
                await scheduler.ScheduleJob(JobDetail, Trigger);
            }
        };
    }
    public override async Task Execute(IJobExecutionContext context)
    {
        using var uow = _unitOfWorkManager.Begin(requiresNew: true);

        Logger.LogInformation($"query the tenants to do the {nameof(BackgroundJobs.LeaveStateCheckJob)} background worker on {DateTime.Now}");
        var tenants = await _tenantRepository.GetListAsync();
        Logger.LogInformation($"Found {tenants.Count} tenants to do the {nameof(BackgroundJobs.LeaveStateCheckJob)} background worker on {DateTime.Now}");
        if (tenants.Count > 0)
        {
            foreach (var tenant in tenants)
            {
                // Tenants flagged IsDeleted get no job, should the repository return them.
                if (tenant.IsDeleted)
                    continue;
                // BeginTime and EndTime both get the current instant, so the job's start and end
                // checks compare against the same moment.
                await _quartzBackgroundJobManager.EnqueueAsync(new BackgroundJobs.LeaveStateCheckJobArgs { TenantId = tenant.Id, BeginTime = _clock.Now, EndTime = _clock.Now });
                Logger.LogInformation($"Tenant {tenant.Id} created a {nameof(BackgroundJobs.LeaveStateCheckJob)} background worker on {_clock.Now}");

            }
        }

        // The host gets its own job with a null TenantId, enqueued even when no tenants were
        // found.
        await _quartzBackgroundJobManager.EnqueueAsync(new BackgroundJobs.LeaveStateCheckJobArgs { TenantId = null, BeginTime = _clock.Now, EndTime = _clock.Now });
        Logger.LogInformation($"Host created a {nameof(BackgroundJobs.LeaveStateCheckJob)} background worker on {_clock.Now}");

        await uow.CompleteAsync();
    }
}
