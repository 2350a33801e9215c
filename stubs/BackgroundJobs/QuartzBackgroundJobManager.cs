// Stand-in for ABP's Quartz background job manager (Volo.Abp.BackgroundJobs.Quartz): an enqueued job runs at once on the
// shared Quartz scheduler, its args carried as JSON, through the AsyncBackgroundJob<TArgs> registered for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Quartz;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.Quartz;

namespace Volo.Abp.BackgroundJobs.Quartz;

public class AbpBackgroundJobQuartzOptions
{
    public Dictionary<Type, Type> JobTypesByArgsType { get; } = new();
}

/// <summary>
/// Implements no IBackgroundJobManager here, so it must be injected by its own type; ABP's manager
/// implements that interface.
/// </summary>
public class QuartzBackgroundJobManager : ISingletonDependency
{
    public const string ArgsKey = "args";
    private readonly QuartzSchedulerHolder _schedulerHolder;

    public QuartzBackgroundJobManager(QuartzSchedulerHolder schedulerHolder)
    {
        _schedulerHolder = schedulerHolder;
    }

    /// <summary>
    /// Takes only args, and every job starts at once; ABP's EnqueueAsync also takes a priority and
    /// an optional delay that postpones the trigger.
    /// </summary>
    public virtual async Task<string> EnqueueAsync<TArgs>(TArgs args)
    {
        var job = JobBuilder.Create<QuartzJobExecutionAdapter<TArgs>>()
            .WithIdentity(Guid.NewGuid().ToString(), BackgroundJobNameAttribute.GetName(typeof(TArgs)))
            .UsingJobData(ArgsKey, JsonSerializer.Serialize(args))
            .Build();
        await _schedulerHolder.Scheduler.ScheduleJob(job, TriggerBuilder.Create().StartNow().Build());
        return job.Key.ToString();
    }
}

public class QuartzJobExecutionAdapter<TArgs> : IJob
{
    private readonly IServiceProvider _serviceProvider;
    private readonly AbpBackgroundJobQuartzOptions _options;

    public QuartzJobExecutionAdapter(IServiceProvider serviceProvider, IOptions<AbpBackgroundJobQuartzOptions> options)
    {
        _serviceProvider = serviceProvider;
        _options = options.Value;
    }

    public virtual async Task Execute(IJobExecutionContext context)
    {
        var args = JsonSerializer.Deserialize<TArgs>(context.JobDetail.JobDataMap.GetString(QuartzBackgroundJobManager.ArgsKey)!);
        var jobType = _options.JobTypesByArgsType[typeof(TArgs)];
        var job = (AsyncBackgroundJob<TArgs>)_serviceProvider.GetRequiredService(jobType);
        await job.ExecuteAsync(args);
    }
}

[DependsOn(typeof(AbpQuartzModule))]
public class AbpBackgroundJobsQuartzModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddTransient(typeof(QuartzJobExecutionAdapter<>));
    }

    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        var jobTypes = context.Services.GetImplementationTypes(t => GetArgsType(t) != null);
        foreach (var jobType in jobTypes)
        {
            context.Services.TryAddTransient(jobType);
        }
        context.Services.Configure<AbpBackgroundJobQuartzOptions>(options =>
        {
            foreach (var jobType in jobTypes)
            {
                options.JobTypesByArgsType[GetArgsType(jobType)] = jobType;
            }
        });
    }

    private static Type GetArgsType(Type type)
    {
        for (var t = type.BaseType; t != null; t = t.BaseType)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(AsyncBackgroundJob<>))
            {
                return t.GetGenericArguments()[0];
            }
        }
        return null;
    }
}
