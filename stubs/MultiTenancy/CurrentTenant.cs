// Stand-in for ABP's multi-tenancy (Volo.Abp.MultiTenancy): the current tenant is an ambient
// value that Change(id) switches for a scope and restores on dispose (null = host).
using System;
using System.Threading;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant { Guid? TenantId { get; } }

    public interface ICurrentTenant
    {
        IDisposable Change(Guid? id);
    }

    public class AbpMultiTenancyOptions { public bool IsEnabled { get; set; } }

    public static class AsyncLocalCurrentTenantAccessor
    {
        private static readonly AsyncLocal<Guid?> CurrentValue = new();

        public static Guid? Current { get => CurrentValue.Value; set => CurrentValue.Value = value; }
    }

    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        public IDisposable Change(Guid? id)
        {
            var previous = AsyncLocalCurrentTenantAccessor.Current;
            AsyncLocalCurrentTenantAccessor.Current = id;
            return new DisposeAction(() => AsyncLocalCurrentTenantAccessor.Current = previous);
        }
    }
}
