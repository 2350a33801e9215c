// Stand-in for ABP's EF Core repositories (Volo.Abp.Domain.Repositories.EntityFrameworkCore):
// the generic repository over the current unit of work's DbContext, and their registration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Uow;

namespace Volo.Abp.EntityFrameworkCore
{
    public interface IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        Task<TDbContext> GetDbContextAsync();
    }

    public class UnitOfWorkDbContextProvider<TDbContext> : IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public UnitOfWorkDbContextProvider(IUnitOfWorkManager unitOfWorkManager) { _unitOfWorkManager = unitOfWorkManager; }

        public Task<TDbContext> GetDbContextAsync()
        {
            var uow = _unitOfWorkManager.Current
                ?? throw new AbpException("A DbContext can only be used inside a unit of work.");
            return Task.FromResult(uow.GetOrAddDbContext<TDbContext>());
        }
    }

    public static class AbpDbContextServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the DbContext, a generic repository for each of its DbSet entities and every
        /// EfCoreRepository class of its assembly for the repository interfaces it implements.
        /// </summary>
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services,
            Action<IServiceProvider, DbContextOptionsBuilder> optionsAction) where TDbContext : DbContext
        {
            services.AddDbContext<TDbContext>(optionsAction, ServiceLifetime.Transient, ServiceLifetime.Singleton);
            services.AddTransient<IDbContextProvider<TDbContext>, UnitOfWorkDbContextProvider<TDbContext>>();
            // A repository is registered for every DbSet entity with an IEntity<> key, aggregate
            // root or not; ABP registers none unless AddDefaultRepositories is called, and then
            // only aggregate roots unless all entities are asked for.
            foreach (var property in typeof(TDbContext).GetProperties())
            {
                if (!property.PropertyType.IsGenericType || property.PropertyType.GetGenericTypeDefinition() != typeof(DbSet<>)) continue;
                var entityType = property.PropertyType.GetGenericArguments()[0];
                var keyType = entityType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>))?.GetGenericArguments()[0];
                if (keyType == null) continue;
                services.AddTransient(typeof(IRepository<,>).MakeGenericType(entityType, keyType),
                    typeof(EfCoreRepository<,,>).MakeGenericType(typeof(TDbContext), entityType, keyType));
            }
            foreach (var type in typeof(TDbContext).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && IsEfCoreRepository(t)))
            {
                services.AddTransient(type);
                foreach (var contract in type.GetInterfaces().Where(i => typeof(IRepository).IsAssignableFrom(i) && i != typeof(IRepository)
                             && !(i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRepository<,>))))
                    services.AddTransient(contract, type);
            }
            return services;
        }

        private static bool IsEfCoreRepository(Type type)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(EfCoreRepository<,,>)) return true;
            return false;
        }
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    public class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>
        where TDbContext : DbContext
        where TEntity : class, IEntity<TKey>
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider) { _dbContextProvider = dbContextProvider; }

        public virtual Task<TDbContext> GetDbContextAsync() => _dbContextProvider.GetDbContextAsync();

        public virtual async Task<DbSet<TEntity>> GetDbSetAsync() => (await GetDbContextAsync()).Set<TEntity>();

        public virtual async Task<IQueryable<TEntity>> GetQueryableAsync() => (await GetDbSetAsync()).AsQueryable();

        /// <summary>
        /// The includeDetails argument is ignored here, so no details are ever loaded; ABP's
        /// FindAsync applies its configured WithDetails when the argument is true.
        /// </summary>
        public virtual async Task<TEntity> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
        {
            var entity = Expression.Parameter(typeof(TEntity));
            Expression<Func<TKey>> idValue = () => id;
            var byId = Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(Expression.Property(entity, nameof(IEntity<TKey>.Id)), idValue.Body), entity);
            return await (await GetQueryableAsync()).FirstOrDefaultAsync(byId, cancellationToken);
        }

        public virtual async Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await FindAsync(id, includeDetails, cancellationToken)
               ?? throw new EntityNotFoundException(typeof(TEntity), id);

        public virtual async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
            => await (await GetQueryableAsync()).FirstOrDefaultAsync(predicate, cancellationToken);

        public virtual async Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default)
            => await (await GetQueryableAsync()).ToListAsync(cancellationToken);

        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();
            // ABP's repository gives a Guid-keyed entity with an empty Id a new one from its GUID
            // generator before adding it; this one does not.
            var saved = (await dbContext.Set<TEntity>().AddAsync(entity, cancellationToken)).Entity;
            if (autoSave) await dbContext.SaveChangesAsync(cancellationToken);
            return saved;
        }

        public virtual async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();
            await dbContext.Set<TEntity>().AddRangeAsync(entities, cancellationToken);
            if (autoSave) await dbContext.SaveChangesAsync(cancellationToken);
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();
            if (dbContext.Entry(entity).State == EntityState.Detached) dbContext.Update(entity);
            if (autoSave) await dbContext.SaveChangesAsync(cancellationToken);
            return entity;
        }

        public virtual async Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities) await UpdateAsync(entity, false, cancellationToken);
            if (autoSave) await (await GetDbContextAsync()).SaveChangesAsync(cancellationToken);
        }

        public virtual async Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();
            dbContext.Set<TEntity>().Remove(entity);
            if (autoSave) await dbContext.SaveChangesAsync(cancellationToken);
        }

        public virtual async Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities.ToList()) await DeleteAsync(entity, false, cancellationToken);
            if (autoSave) await (await GetDbContextAsync()).SaveChangesAsync(cancellationToken);
        }
    }
}

namespace Volo.Abp.Domain.Entities
{
    /// <summary>
    /// Only the message is kept here; ABP's exception also exposes EntityType and Id properties,
    /// which this one lacks.
    /// </summary>
    public class EntityNotFoundException : AbpException
    {
        public EntityNotFoundException(Type entityType, object id)
            : base($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
        {
        }
    }
}
