/*
 * A tenant-scoped audited bunk identified by Number and Name, with a BunkStatus, optional UserId,
 * StudentId and StaffId, and optional check-in and check-out times.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System.ComponentModel.DataAnnotations.Schema;
using Zaltavan.School.Rooms;
using Volo.Abp;

namespace Zaltavan.School.Bunks;

public class Bunk : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Number { get; set; }
    public virtual string Name { get; set; }
    public virtual string Description { get; set; }
    public virtual Guid? UserId { get; set; }
    public virtual Guid? StudentId { get; set; }
    public virtual Guid? StaffId { get; set; }
    public virtual BunkStatus State { get; set; }
    public virtual DateTime? CheckinTime { get; set; }
    public virtual DateTime? CheckoutTime { get; set; }
    public Guid RoomId { get; set; }
    public Bunk()
    {

    }

    /// <summary>
    /// RoomId and TenantId are not parameters, so BunkManager.BatchCreateBunksAsync sets both right
    /// after construction. Number and name allow up to 64 characters and description up to 128.
    /// Null passes each of these checks.
    /// </summary>
    public Bunk(Guid id, string number, string name, string description, BunkStatus state, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, DateTime? checkinTime = null, DateTime? checkoutTime = null)
    {
        Id = id;
        Check.Length(number, nameof(number), 64, 0);
        Check.Length(name, nameof(name), 64, 0);
        Check.Length(description, nameof(description), 128, 0);
        Number = number;
        Name = name;
        Description = description;
        State = state;
        UserId = userId;
        StudentId = studentId;
        StaffId = staffId;
        CheckinTime = checkinTime;
        CheckoutTime = checkoutTime;
    }
}
