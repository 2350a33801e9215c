// Stand-in for ABP's background jobs domain module (Volo.Abp.BackgroundJobs): jobs run through Quartz.
using Volo.Abp.BackgroundJobs.Quartz;
using Volo.Abp.Modularity;

namespace Volo.Abp.BackgroundJobs;

[DependsOn(typeof(AbpBackgroundJobsQuartzModule))]
public class AbpBackgroundJobsDomainModule : AbpModule
{
}
