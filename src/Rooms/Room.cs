/*
 * Defines a fully audited, multi-tenant room entity with its name, description, floor, capacity,
 * state, usage type and optional OU and building links.
 */
using System;

using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Rooms
{
    public class Room : FullAuditedEntity<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual string Name { get; set; } = null!;
        public virtual string Description { get; set; } = null!;
        public virtual int Floor { get; set; }
        public virtual int Capacity { get; set; }
        public virtual RoomStatus State { get; set; }
        public virtual RoomUsageType UsageType { get; set; }
        public virtual Guid? OUId { get; set; }
        public Guid? BuildingId { get; set; }

        /// <summary>
        /// Sets no values: Name and Description stay null despite their non-nullable annotations,
        /// and the numeric and enum members keep their defaults.
        /// </summary>
        public Room() { }

        public Room(
            Guid id,
            string name,
            string description,
            int floor,
            int capacity,
            RoomStatus state,
            RoomUsageType usageType,
            Guid? oUId = null
        )
        {
            Id = id;

            // Name must be non-null and at most 64 characters, while description is only
            // length-checked against 256. TenantId and BuildingId are not set by this constructor.
            Check.NotNull(name, nameof(name));
            Check.Length(name, nameof(name), 64);
            Check.Length(description, nameof(description), 256);

            Name = name;
            Description = description;
            Floor = floor;
            Capacity = capacity;
            State = state;
            UsageType = usageType;
            OUId = oUId;
        }
    }
}
