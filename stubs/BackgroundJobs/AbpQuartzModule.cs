// Stand-in for ABP's Quartz integration (Volo.Abp.Quartz): one in-memory Quartz scheduler per application whose
// jobs are resolved from a new DI scope and run inside a new unit of work with the run's cancellation token.
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Threading;
using Volo.Abp.Uow;

namespace Volo.Abp.Quartz;

public class QuartzSchedulerHolder : ISingletonDependency, IDisposable
{
    public IScheduler Scheduler { get; }

    public QuartzSchedulerHolder(IServiceProvider serviceProvider)
    {
        var properties = new NameValueCollection
        {
            ["quartz.scheduler.instanceName"] = "Zaltavan.School-" + Guid.NewGuid().ToString("N"),
            ["quartz.jobStore.type"] = "Quartz.Simpl.RAMJobStore, Quartz"
        };
        Scheduler = AsyncHelper.RunSync(() => new StdSchedulerFactory(properties).GetScheduler());
        Scheduler.JobFactory = new ScopedJobFactory(serviceProvider);
    }

    public void Dispose()
    {
        if (!Scheduler.IsShutdown)
        {
            AsyncHelper.RunSync(() => Scheduler.Shutdown(false));
        }
    }
}

public class ScopedJobFactory : IJobFactory
{
    private readonly IServiceProvider _serviceProvider;

    public ScopedJobFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler) => new ScopedJob(_serviceProvider, bundle.JobDetail.JobType);

    public void ReturnJob(IJob job)
    {
    }

    private class ScopedJob : IJob
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly Type _jobType;

        public ScopedJob(IServiceProvider serviceProvider, Type jobType)
        {
            _serviceProvider = serviceProvider;
            _jobType = jobType;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            using var scope = _serviceProvider.CreateScope();
            try
            {
                var job = (IJob)(scope.ServiceProvider.GetService(_jobType) ?? ActivatorUtilities.CreateInstance(scope.ServiceProvider, _jobType));
                using var token = AmbientCancellationTokenProvider.Use(context.CancellationToken);
                using var uow = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>().Begin(requiresNew: true);
                await job.Execute(context);
                await uow.CompleteAsync(context.CancellationToken);
            }
            catch (Exception exception)
            {
                // Exceptions stop here: they are logged and Execute returns normally, so Quartz,
                // which otherwise wraps a thrown exception in a JobExecutionException, treats the
                // run as finished.
                scope.ServiceProvider.GetRequiredService<ILoggerFactory>().CreateLogger(_jobType)
                    .LogError(exception, "Quartz job {JobKey} ({JobType}) failed", context.JobDetail.Key, _jobType.FullName);
            }
        }
    }
}

public class AbpQuartzModule : AbpModule
{
    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        AsyncHelper.RunSync(() => context.ServiceProvider.GetRequiredService<QuartzSchedulerHolder>().Scheduler.Start());
    }

    public override void OnApplicationShutdown(ApplicationShutdownContext context)
    {
        AsyncHelper.RunSync(() => context.ServiceProvider.GetRequiredService<QuartzSchedulerHolder>().Scheduler.Shutdown(waitForJobsToComplete: true));
    }
}
