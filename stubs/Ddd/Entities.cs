// Stand-in for ABP's entity base classes (Volo.Abp.Domain.Entities, Volo.Abp.Auditing,
// Volo.Abp.Domain.Entities.Auditing): ids, auditing, soft delete and concurrency stamps.
using System;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Auditing
{
    public interface IHasCreationTime { DateTime CreationTime { get; } }
    public interface IHasModificationTime { DateTime? LastModificationTime { get; set; } }
    public interface IHasDeletionTime : ISoftDelete { DateTime? DeletionTime { get; set; } }
}

namespace Volo.Abp.Domain.Entities
{
    public interface IEntity { }

    public interface IEntity<TKey> : IEntity { TKey Id { get; } }

    public interface IHasConcurrencyStamp { string ConcurrencyStamp { get; set; } }

    public abstract class Entity<TKey> : IEntity<TKey>
    {
        public virtual TKey Id { get; protected set; } = default!;

        protected Entity() { TrySetTenantId(this); }

        protected Entity(TKey id) : this() { Id = id; }

        /// <summary>A new multi-tenant entity takes the current tenant's id when it is created.</summary>
        internal static void TrySetTenantId(object entity)
        {
            if (entity is not IMultiTenant) return;
            var tenantId = AsyncLocalCurrentTenantAccessor.Current;
            if (tenantId == null) return;
            var property = entity.GetType().GetProperty(nameof(IMultiTenant.TenantId));
            if (property?.SetMethod != null) property.SetValue(entity, tenantId);
        }
    }

    /// <summary>
    /// Unlike ABP's AggregateRoot, this one keeps no local or distributed domain events, so there
    /// is no AddLocalEvent or AddDistributedEvent to call.
    /// </summary>
    public abstract class AggregateRoot<TKey> : Entity<TKey>, IHasExtraProperties, IHasConcurrencyStamp
    {
        public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();
        public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");

        protected AggregateRoot() { }
        protected AggregateRoot(TKey id) : base(id) { }
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    public abstract class AuditedEntity<TKey> : Entity<TKey>, IHasCreationTime, IHasModificationTime
    {
        public virtual DateTime CreationTime { get; protected set; }
        /// <summary>
        /// Nothing here ever fills CreatorId, because this class implements no creator interface
        /// and the stub DbContext sets only times; ABP sets it from the current user on insert.
        /// </summary>
        public virtual Guid? CreatorId { get; protected set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }

        protected AuditedEntity() { }
        protected AuditedEntity(TKey id) : base(id) { }
    }

    public abstract class FullAuditedEntity<TKey> : AuditedEntity<TKey>, IHasDeletionTime
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }

        protected FullAuditedEntity() { }
        protected FullAuditedEntity(TKey id) : base(id) { }
    }

    public abstract class AuditedAggregateRoot<TKey> : AggregateRoot<TKey>, IHasCreationTime, IHasModificationTime
    {
        public virtual DateTime CreationTime { get; protected set; }
        public virtual Guid? CreatorId { get; protected set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }

        protected AuditedAggregateRoot() { }
        protected AuditedAggregateRoot(TKey id) : base(id) { }
    }

    public abstract class FullAuditedAggregateRoot<TKey> : AuditedAggregateRoot<TKey>, IHasDeletionTime
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }

        protected FullAuditedAggregateRoot() { }
        protected FullAuditedAggregateRoot(TKey id) : base(id) { }
    }
}
