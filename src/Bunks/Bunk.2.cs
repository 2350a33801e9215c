using System;
using System.Net.Http.Headers;
using Zaltavan.School.Rooms;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Bunks
{
    /// <summary>
    /// One bed in a room, per tenant; it may be bound to a user, a student or a staff member, or be
    /// unassigned.
    /// </summary>
    public class Bunk : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; set; }

        /// <summary>
        /// Number has the form room name, underscore, bunk name, as built by the manager.
        /// </summary>
        public string Number { get; set; } = null!;
        public string Name { get; set; } = null!;
        public string? Description { get; set; }

        /// <summary>
        /// Null while the bunk is unassigned; new bunks start with all three ids null.
        /// </summary>
        public Guid? UserId { get; set; }
        public Guid? StudentId { get; set; }
        public Guid? StaffId { get; set; }

        public BunkStatus State { get; set; }

        /// <summary>
        /// Both are null for new bunks.
        /// </summary>
        public DateTime? CheckinTime { get; set; }
        public DateTime? CheckoutTime { get; set; }

        public Guid RoomId { get; set; }
    }
}
