// Stand-in for ABP's EF Core integration (Volo.Abp.EntityFrameworkCore): tenant and soft-delete
// query filters, audit values and concurrency stamps on save, and the distributed entity events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;

namespace Volo.Abp.EntityFrameworkCore
{
    public interface IAbpEfCoreDbContext { IServiceProvider ServiceProvider { get; set; } }

    public abstract class AbpDbContext<TDbContext> : DbContext, IAbpEfCoreDbContext where TDbContext : DbContext
    {
        private static readonly MethodInfo ConfigureFiltersMethod =
            typeof(AbpDbContext<TDbContext>).GetMethod(nameof(ConfigureGlobalFilters), BindingFlags.Instance | BindingFlags.NonPublic)!;

        public IServiceProvider ServiceProvider { get; set; }

        protected Guid? CurrentTenantId => AsyncLocalCurrentTenantAccessor.Current;

        protected AbpDbContext(DbContextOptions<TDbContext> options) : base(options) { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().Where(t => t.BaseType == null && !t.IsOwned()).ToList())
                ConfigureFiltersMethod.MakeGenericMethod(entityType.ClrType).Invoke(this, new object[] { modelBuilder });
        }

        /// <summary>
        /// Unlike ABP, these filters cannot be switched off through IDataFilter, so soft-deleted
        /// rows and other tenants' rows stay hidden in every query.
        /// </summary>
        protected void ConfigureGlobalFilters<TEntity>(ModelBuilder modelBuilder) where TEntity : class
        {
            var softDelete = typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity));
            var multiTenant = typeof(IMultiTenant).IsAssignableFrom(typeof(TEntity));
            Expression<Func<TEntity, bool>> filter = softDelete && multiTenant
                ? e => !EF.Property<bool>(e, nameof(ISoftDelete.IsDeleted)) && EF.Property<Guid?>(e, nameof(IMultiTenant.TenantId)) == CurrentTenantId
                : softDelete ? e => !EF.Property<bool>(e, nameof(ISoftDelete.IsDeleted))
                : multiTenant ? e => EF.Property<Guid?>(e, nameof(IMultiTenant.TenantId)) == CurrentTenantId
                : null;
            if (filter != null) modelBuilder.Entity<TEntity>().HasQueryFilter(filter);
        }

        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            var changes = ApplyAbpConcepts();
            var result = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            // Events go out right after each save rather than through the unit of work, and only
            // as distributed ETOs; ABP also raises local EntityCreated, EntityUpdated and
            // EntityDeleted event data, which this context never does.
            await PublishEntityEventsAsync(changes);
            return result;
        }

        private List<(object Entity, Type EventType)> ApplyAbpConcepts()
        {
            var now = ServiceProvider?.GetService<IClock>()?.Now ?? DateTime.Now;
            var options = ServiceProvider?.GetService<IOptions<AbpDistributedEntityEventOptions>>()?.Value;
            var changes = new List<(object, Type)>();
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                Type eventType = null;
                switch (entry.State)
                {
                    case EntityState.Added:
                        if (entry.Entity is IHasCreationTime && entry.Property(nameof(IHasCreationTime.CreationTime)).CurrentValue is DateTime time && time == default)
                            entry.Property(nameof(IHasCreationTime.CreationTime)).CurrentValue = now;
                        if (entry.Entity is IHasConcurrencyStamp added && added.ConcurrencyStamp == null)
                            added.ConcurrencyStamp = Guid.NewGuid().ToString("N");
                        eventType = typeof(EntityCreatedEto<>);
                        break;
                    case EntityState.Modified:
                        eventType = entry.Entity is ISoftDelete { IsDeleted: true } && entry.Property(nameof(ISoftDelete.IsDeleted)).IsModified
                            ? typeof(EntityDeletedEto<>) : typeof(EntityUpdatedEto<>);
                        UpdateAuditAndStamp(entry, now);
                        break;
                    case EntityState.Deleted:
                        eventType = typeof(EntityDeletedEto<>);
                        // Every delete of an ISoftDelete entity becomes a soft delete here,
                        // because there is no equivalent of ABP's HardDeleteAsync to force a real
                        // removal.
                        if (entry.Entity is ISoftDelete)
                        {
                            entry.Reload();
                            entry.State = EntityState.Modified;
                            entry.Property(nameof(ISoftDelete.IsDeleted)).CurrentValue = true;
                            if (entry.Entity is IHasDeletionTime deletion) deletion.DeletionTime = now;
                            UpdateAuditAndStamp(entry, now);
                        }
                        break;
                }
                if (eventType != null && options != null && options.AutoEventSelectors.Contains(entry.Entity.GetType()))
                    changes.Add((entry.Entity, eventType));
            }
            return changes;
        }

        private static void UpdateAuditAndStamp(EntityEntry entry, DateTime now)
        {
            if (entry.Entity is IHasModificationTime modified) modified.LastModificationTime = now;
            if (entry.Entity is IHasConcurrencyStamp stamped)
            {
                // The stamp the caller holds must still be the stored one, else the update fails.
                entry.Property(nameof(IHasConcurrencyStamp.ConcurrencyStamp)).OriginalValue = stamped.ConcurrencyStamp;
                stamped.ConcurrencyStamp = Guid.NewGuid().ToString("N");
            }
        }

        private async Task PublishEntityEventsAsync(List<(object Entity, Type EventType)> changes)
        {
            if (changes.Count == 0) return;
            var options = ServiceProvider.GetRequiredService<IOptions<AbpDistributedEntityEventOptions>>().Value;
            var eventBus = ServiceProvider.GetRequiredService<IDistributedEventBus>();
            foreach (var (entity, eventType) in changes)
            {
                var etoType = options.EtoMappings.TryGetValue(entity.GetType(), out var mapped) ? mapped : typeof(EntityEto);
                var eto = EtoMapper.Map(entity, etoType);
                var eventData = Activator.CreateInstance(eventType.MakeGenericType(etoType), eto)!;
                await eventBus.PublishAsync(eventData.GetType(), eventData);
            }
        }
    }

    public static class AbpEntityTypeBuilderExtensions
    {
        private static readonly JsonSerializerOptions Json = new();

        /// <summary>Maps the ABP base members: concurrency stamp as a concurrency token, extra properties as JSON text.</summary>
        public static void ConfigureByConvention(this EntityTypeBuilder b)
        {
            if (typeof(IHasConcurrencyStamp).IsAssignableFrom(b.Metadata.ClrType))
                b.Property(nameof(IHasConcurrencyStamp.ConcurrencyStamp)).IsConcurrencyToken().HasMaxLength(40);
            if (typeof(IHasExtraProperties).IsAssignableFrom(b.Metadata.ClrType))
                b.Property<ExtraPropertyDictionary>(nameof(IHasExtraProperties.ExtraProperties)).HasConversion(
                    d => JsonSerializer.Serialize(d, Json),
                    s => string.IsNullOrEmpty(s) ? new ExtraPropertyDictionary() : JsonSerializer.Deserialize<ExtraPropertyDictionary>(s, Json)!,
                    new ValueComparer<ExtraPropertyDictionary>(
                        (a, c) => JsonSerializer.Serialize(a, Json) == JsonSerializer.Serialize(c, Json),
                        d => JsonSerializer.Serialize(d, Json).GetHashCode(),
                        d => new ExtraPropertyDictionary(d)));
        }
    }
}
