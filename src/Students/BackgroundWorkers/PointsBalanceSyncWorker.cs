/*
 * Fans a points-balance sync out across tenants on a Quartz schedule. Each time the trigger fires,
 * Execute lists all tenants and enqueues one PointsBalanceSyncJob per tenant that is not deleted.
 * It then enqueues one more job with a null TenantId for the host. The worker does no syncing
 * itself; the work happens in the queued jobs, which run through QuartzBackgroundJobManager.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.BackgroundJobs.Quartz;
using Volo.Abp.BackgroundWorkers.Quartz;
using Volo.Abp.DependencyInjection;
using Quartz;
using Volo.Abp.Linq;
using Volo.Saas.Tenants;
using Volo.Abp.Timing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using Zaltavan.School.Students.BackgroundJobs;

namespace Zaltavan.School.Students.BackgroundWorkers
{
    public class PointsBalanceSyncWorker : QuartzBackgroundWorkerBase
    {
        private readonly QuartzBackgroundJobManager _quartzBackgroundJobManager;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IRepository<Tenant, Guid> _tenantRepository;
        private readonly IClock _clock;
        private readonly IAsyncQueryableExecuter _asyncExecuter;

        public PointsBalanceSyncWorker(QuartzBackgroundJobManager quartzBackgroundJobManager,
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
            JobDetail = JobBuilder.Create<PointsBalanceSyncWorker>().WithIdentity(nameof(PointsBalanceSyncWorker)).Build();
            // In Quartz cron, "0 0/50 8-23 * * ?" means second 0, minutes 0 and 50, hours 8
            // through 23. So it fires at 08:00, 08:50, 09:00, 09:50 and so on, up to 23:50.
            Trigger = TriggerBuilder.Create().WithIdentity(nameof(PointsBalanceSyncWorker)).StartNow().WithCronSchedule(cronExpression: "0 0/50 8-23 * * ?").Build();

            ScheduleJob = async scheduler =>
            {
                // The job is scheduled only when its key is not already in the scheduler. A job
                // store that still holds this job keeps its existing schedule and does not get a
                // duplicate.
                if (!await scheduler.CheckExists(JobDetail.Key))
                {
                    await scheduler.ScheduleJob(JobDetail, Trigger);
                }
            };
        }

        public override async Task Execute(IJobExecutionContext context)
        {
            // A new non-transactional unit of work is opened so the tenant query runs in its own
            // scope. Each Quartz firing has no ambient unit of work.
            using (var uow = _unitOfWorkManager.Begin(requiresNew: true, isTransactional: false))
            {
                Logger.LogInformation($"query the tenants to do the {nameof(PointsBalanceSyncJob)} background worker on {DateTime.Now}");
                var tenants = await _tenantRepository.GetListAsync();

                Logger.LogInformation($"Found {tenants.Count} tenants to do the {nameof(PointsBalanceSyncJob)} background worker on {DateTime.Now}");

                if (tenants.Count > 0)
                {
                    foreach (var tenant in tenants)
                    {
                        // Deleted tenants are skipped. Only live tenants get a job.
                        if (!tenant.IsDeleted)
                        {
                            await _quartzBackgroundJobManager.EnqueueAsync(new PointsBalanceSyncJobArgs { TenantId = tenant.Id });
                            Logger.LogInformation($"Tenant {tenant.Id} created a {nameof(PointsBalanceSyncJob)} background worker on {_clock.Now}");
                        }
                    }
                }

                //执行宿主
                await _quartzBackgroundJobManager.EnqueueAsync(new PointsBalanceSyncJobArgs { TenantId = null });
                Logger.LogInformation($"Host created a {nameof(PointsBalanceSyncJob)} background worker on {_clock.Now}");

                await uow.CompleteAsync();
            }
        }
    }
}
