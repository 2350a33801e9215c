// Stand-in for ABP's Quartz background workers (Volo.Abp.BackgroundWorkers.Quartz): every worker in the application is
// scheduled on the shared Quartz scheduler at start through its own ScheduleJob delegate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Quartz;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Quartz;
using Volo.Abp.Threading;

namespace Volo.Abp.BackgroundWorkers.Quartz;

public abstract class QuartzBackgroundWorkerBase : IJob, ISingletonDependency
{
    public IJobDetail JobDetail { get; set; }
    public ITrigger Trigger { get; set; }
    public Func<IScheduler, Task> ScheduleJob { get; set; }
    public ILogger Logger { get; set; } = NullLogger.Instance;

    public abstract Task Execute(IJobExecutionContext context);
}

public class AbpBackgroundWorkerQuartzOptions
{
    public List<Type> WorkerTypes { get; } = new();
}

[DependsOn(typeof(AbpQuartzModule))]
public class AbpBackgroundWorkersQuartzModule : AbpModule
{
    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        var workerTypes = context.Services.GetImplementationTypes(typeof(QuartzBackgroundWorkerBase).IsAssignableFrom);
        foreach (var workerType in workerTypes)
        {
            context.Services.TryAddSingleton(workerType);
        }
        context.Services.Configure<AbpBackgroundWorkerQuartzOptions>(options => options.WorkerTypes.AddIfNotContains(workerTypes));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        var scheduler = context.ServiceProvider.GetRequiredService<QuartzSchedulerHolder>().Scheduler;
        var loggerFactory = context.ServiceProvider.GetRequiredService<ILoggerFactory>();
        foreach (var workerType in context.ServiceProvider.GetRequiredService<IOptions<AbpBackgroundWorkerQuartzOptions>>().Value.WorkerTypes)
        {
            var worker = (QuartzBackgroundWorkerBase)context.ServiceProvider.GetRequiredService(workerType);
            worker.Logger = loggerFactory.CreateLogger(workerType);
            // A null ScheduleJob throws a NullReferenceException here; ABP's Quartz worker manager
            // instead schedules the worker's JobDetail with its Trigger when ScheduleJob is not
            // set.
            AsyncHelper.RunSync(() => worker.ScheduleJob(scheduler));
        }
    }
}
