// Stand-in for ABP's cancellation token provider (Volo.Abp.Threading): the token of the running Quartz job or
// worker, CancellationToken.None elsewhere.
using System;
using System.Threading;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Threading;

public interface ICancellationTokenProvider
{
    CancellationToken Token { get; }
}

public class AmbientCancellationTokenProvider : ICancellationTokenProvider, ISingletonDependency
{
    private static readonly AsyncLocal<CancellationToken?> Current = new();

    public CancellationToken Token => Current.Value ?? CancellationToken.None;

    public static IDisposable Use(CancellationToken token)
    {
        var previous = Current.Value;
        Current.Value = token;
        return new DisposeAction(() => Current.Value = previous);
    }
}
