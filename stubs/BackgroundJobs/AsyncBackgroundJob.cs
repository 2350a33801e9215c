// Stand-in for ABP's background jobs (Volo.Abp.BackgroundJobs): the job base class and the job name attribute.
using System;
using System.Threading.Tasks;

namespace Volo.Abp.BackgroundJobs;

public abstract class AsyncBackgroundJob<TArgs>
{
    public abstract Task ExecuteAsync(TArgs args);
}

[AttributeUsage(AttributeTargets.Class)]
public class BackgroundJobNameAttribute : Attribute
{
    public string Name { get; }

    public BackgroundJobNameAttribute(string name)
    {
        Name = name;
    }

    public static string GetName(Type jobArgsType) =>
        (GetCustomAttribute(jobArgsType, typeof(BackgroundJobNameAttribute)) as BackgroundJobNameAttribute)?.Name ?? jobArgsType.FullName;
}
