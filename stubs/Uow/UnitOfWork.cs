// Stand-in for ABP's unit of work (Volo.Abp.Uow): Begin() joins the ambient unit of work,
// Begin(requiresNew: true) starts an independent one with its own DI scope and DbContexts;
// CompleteAsync saves every DbContext and then runs the completed handlers (event delivery).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Uow
{
    /// <summary>Marks work that runs in a unit of work; the event bus, the job and worker runners and the data seeder provide it.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Interface)]
    public class UnitOfWorkAttribute : Attribute { }

    public interface IUnitOfWork : IDisposable
    {
        bool IsCompleted { get; }
        Task SaveChangesAsync(CancellationToken cancellationToken = default);
        Task CompleteAsync(CancellationToken cancellationToken = default);
        void OnCompleted(Func<Task> handler);
        TDbContext GetOrAddDbContext<TDbContext>() where TDbContext : DbContext;
    }

    public interface IUnitOfWorkManager
    {
        IUnitOfWork Current { get; }
        IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false);
    }

    public class UnitOfWork : IUnitOfWork
    {
        private readonly IServiceScope _scope;
        private readonly Action<UnitOfWork> _onDisposed;
        private readonly Dictionary<Type, DbContext> _dbContexts = new();
        private readonly List<Func<Task>> _completedHandlers = new();

        public UnitOfWork Outer { get; }
        public bool IsCompleted { get; private set; }
        public bool IsDisposed { get; private set; }

        public UnitOfWork(IServiceScope scope, UnitOfWork outer, Action<UnitOfWork> onDisposed)
        {
            _scope = scope;
            Outer = outer;
            _onDisposed = onDisposed;
        }

        public TDbContext GetOrAddDbContext<TDbContext>() where TDbContext : DbContext
        {
            if (!_dbContexts.TryGetValue(typeof(TDbContext), out var dbContext))
            {
                dbContext = _scope.ServiceProvider.GetRequiredService<TDbContext>();
                if (dbContext is EntityFrameworkCore.IAbpEfCoreDbContext abpDbContext)
                    abpDbContext.ServiceProvider = _scope.ServiceProvider;
                _dbContexts[typeof(TDbContext)] = dbContext;
            }
            return (TDbContext)dbContext;
        }

        public async Task SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            foreach (var dbContext in _dbContexts.Values.ToList())
                await dbContext.SaveChangesAsync(cancellationToken);
        }

        public async Task CompleteAsync(CancellationToken cancellationToken = default)
        {
            // A second call returns quietly in this stub, unlike ABP, whose unit of work throws
            // when Complete has already been called.
            if (IsCompleted) return;
            await SaveChangesAsync(cancellationToken);
            IsCompleted = true;
            // Handlers may add further handlers (an event handled here publishes another one).
            while (_completedHandlers.Count > 0)
            {
                var handler = _completedHandlers[0];
                _completedHandlers.RemoveAt(0);
                await handler();
            }
        }

        public void OnCompleted(Func<Task> handler) => _completedHandlers.Add(handler);

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            foreach (var dbContext in _dbContexts.Values) dbContext.Dispose();
            _scope.Dispose();
            _onDisposed(this);
        }
    }

    /// <summary>A Begin() inside a unit of work: it joins the outer one and neither saves on its own nor ends it.</summary>
    public class ChildUnitOfWork : IUnitOfWork
    {
        private readonly IUnitOfWork _parent;

        public ChildUnitOfWork(IUnitOfWork parent) { _parent = parent; }

        public bool IsCompleted => _parent.IsCompleted;
        public Task SaveChangesAsync(CancellationToken cancellationToken = default) => _parent.SaveChangesAsync(cancellationToken);
        public Task CompleteAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public void OnCompleted(Func<Task> handler) => _parent.OnCompleted(handler);
        public TDbContext GetOrAddDbContext<TDbContext>() where TDbContext : DbContext => _parent.GetOrAddDbContext<TDbContext>();
        public void Dispose() { }
    }

    public class UnitOfWorkManager : IUnitOfWorkManager, ISingletonDependency
    {
        private static readonly AsyncLocal<UnitOfWork> Ambient = new();
        private readonly IServiceScopeFactory _scopeFactory;

        public UnitOfWorkManager(IServiceScopeFactory scopeFactory) { _scopeFactory = scopeFactory; }

        public IUnitOfWork Current
        {
            get
            {
                var uow = Ambient.Value;
                while (uow != null && uow.IsDisposed) uow = uow.Outer;
                return uow;
            }
        }

        public IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false)
        {
            var current = (UnitOfWork)Current;
            // The isTransactional argument is ignored here, so no database transaction is ever
            // opened, unlike ABP, where a transactional unit of work begins one for its
            // DbContexts.
            if (current != null && !requiresNew) return new ChildUnitOfWork(current);
            var uow = new UnitOfWork(_scopeFactory.CreateScope(), current, disposed => Ambient.Value = disposed.Outer);
            Ambient.Value = uow;
            return uow;
        }
    }
}
