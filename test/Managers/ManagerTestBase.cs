using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using Zaltavan.School.EntityFrameworkCore;

namespace Zaltavan.School.Managers;

/// <summary>Each test gets its own tenant; entities are made (they take the current tenant) and managers called in its units of work.</summary>
public abstract class ManagerTestBase
{
    protected readonly SchoolFixture Fixture;
    protected readonly Guid TenantId = Guid.NewGuid();

    protected ManagerTestBase(SchoolFixture fixture) { Fixture = fixture; }

    protected Task InUow(Func<IServiceProvider, Task> action) => Fixture.WithUnitOfWorkAsync(TenantId, action);

    protected Task<T> InUow<T>(Func<IServiceProvider, Task<T>> action) => Fixture.WithUnitOfWorkAsync(TenantId, action);

    /// <summary>Resolves a manager and runs one call on it inside a unit of work of the test's tenant.</summary>
    protected Task<TResult> Call<TManager, TResult>(Func<TManager, Task<TResult>> call) where TManager : notnull
        => InUow(sp => call(sp.GetRequiredService<TManager>()));

    protected Task Call<TManager>(Func<TManager, Task> call) where TManager : notnull
        => InUow(sp => call(sp.GetRequiredService<TManager>()));

    protected Task<TEntity> GetAsync<TEntity>(Guid id) where TEntity : class, IEntity<Guid>
        => Fixture.GetAsync<TEntity>(TenantId, id);

    /// <summary>Inserts through the repository; a given creation time is kept (the DbContext only fills a default one).</summary>
    protected static async Task<T> Insert<T>(IServiceProvider sp, T entity, DateTime creationTime = default) where T : class, IEntity<Guid>
    {
        await sp.GetRequiredService<IRepository<T, Guid>>().InsertAsync(entity);
        if (creationTime != default)
            sp.GetRequiredService<IUnitOfWorkManager>().Current.GetOrAddDbContext<SchoolDbContext>()
                .Entry(entity).Property("CreationTime").CurrentValue = creationTime;
        return entity;
    }
}
