// Stand-in for ABP's domain service base, clock, GUID generator and async LINQ executer
// (Volo.Abp.Domain.Services, Volo.Abp.Timing, Volo.Abp.Guids, Volo.Abp.Linq).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;

namespace Volo.Abp.Timing
{
    public interface IClock { DateTime Now { get; } }

    public class Clock : IClock, ISingletonDependency { public DateTime Now => DateTime.Now; }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator { Guid Create(); }

    /// <summary>
    /// ABP's default generator gives sequential GUIDs, while this one returns random Guid.NewGuid
    /// values, so ids do not follow creation order.
    /// </summary>
    public class SimpleGuidGenerator : IGuidGenerator, ISingletonDependency { public Guid Create() => Guid.NewGuid(); }
}

namespace Volo.Abp.Linq
{
    public interface IAsyncQueryableExecuter
    {
        Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<decimal?> SumAsync<T>(IQueryable<T> queryable, Expression<Func<T, decimal?>> selector, CancellationToken cancellationToken = default);
        Task<int> SumAsync<T>(IQueryable<T> queryable, Expression<Func<T, int>> selector, CancellationToken cancellationToken = default);
    }

    /// <summary>Hands on to EF Core's async LINQ; every queryable comes from a repository.</summary>
    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> q, CancellationToken ct = default) => q.FirstOrDefaultAsync(ct);
        public Task<List<T>> ToListAsync<T>(IQueryable<T> q, CancellationToken ct = default) => q.ToListAsync(ct);
        public Task<int> CountAsync<T>(IQueryable<T> q, CancellationToken ct = default) => q.CountAsync(ct);
        public Task<decimal?> SumAsync<T>(IQueryable<T> q, Expression<Func<T, decimal?>> selector, CancellationToken ct = default) => q.SumAsync(selector, ct);
        public Task<int> SumAsync<T>(IQueryable<T> q, Expression<Func<T, int>> selector, CancellationToken ct = default) => q.SumAsync(selector, ct);
    }
}

namespace Volo.Abp.Domain.Services
{
    public interface IDomainService : ITransientDependency { }

    /// <summary>Base of the managers; its services come through LazyServiceProvider, which the DDD module injects.</summary>
    public abstract class DomainService : IDomainService
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

        protected IClock Clock => LazyServiceProvider.LazyGetRequiredService<IClock>();
        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();
        protected ILoggerFactory LoggerFactory => LazyServiceProvider.LazyGetRequiredService<ILoggerFactory>();
        protected ILogger Logger => LazyServiceProvider.LazyGetService<ILogger>(_ => LoggerFactory.CreateLogger(GetType().FullName!)) ?? NullLogger.Instance;
    }
}
