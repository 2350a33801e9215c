/*
 * Links one student to one class under a tenant. It records whether this is the major class,
 * check-in and check-out dates and reasons, an active flag and a display order.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Students;

public class StudentClass : AuditedEntity<Guid>, IMultiTenant
{

    public virtual Guid? TenantId { get; set; }

    public virtual Guid StudentId { get; set; }

    public virtual Guid ClassId { get; set; }

    public virtual bool IsMajor { get; set; }

    public virtual DateTime? CheckInDate { get; set; }

    public virtual string? CheckInReason { get; set; }

    public virtual DateTime? CheckOutDate { get; set; }

    public virtual string? CheckOutReason { get; set; }

    public virtual string? Description { get; set; }

    public virtual bool IsActive { get; set; }

    public virtual int DisplayOrder { get; set; }

    public Student Student { get; set; }

    public Zaltavan.School.Classes.Class Class { get; set; }

    /// <summary>
    /// This constructor is public and does no validation, so an instance made this way can hold
    /// reasons or a description of any length.
    /// </summary>
    public StudentClass()
    {

    }

    /// <summary>
    /// Reasons may be null or up to 128 characters, and the description up to 256. The dates are
    /// optional and their order is not checked, so a check-out date before the check-in date is
    /// accepted.
    /// </summary>
    public StudentClass(
        Guid id,
        Guid studentId,
        Guid classId,
        bool isMajor,
        string? checkInReason,
        string? checkOutReason,
        string? description,
        bool isActive,
        int displayOrder, 
        DateTime? checkInDate = null, 
        DateTime? checkOutDate = null
    )
    {

        Id = id;
        Check.Length(checkInReason, nameof(checkInReason), 128, 0);
        Check.Length(checkOutReason, nameof(checkOutReason), 128, 0);
        Check.Length(description, nameof(description), 256, 0);
        StudentId = studentId;
        ClassId = classId;
        IsMajor = isMajor;
        CheckInReason = checkInReason;
        CheckOutReason = checkOutReason;
        Description = description;
        IsActive = isActive;
        DisplayOrder = displayOrder;
        CheckInDate = checkInDate;
        CheckOutDate = checkOutDate;
    }

}
