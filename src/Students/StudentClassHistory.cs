/*
 * Records one change to a student's class membership: the class, the kind of change, when it
 * happened and an optional reason of at most 128 characters.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Students;

public class StudentClassHistory : AuditedEntity<Guid>, IMultiTenant
{

    public virtual Guid? TenantId { get; set; }

    public virtual Guid StudentId { get; set; }

    public virtual Guid ClassId { get; set; }

    public virtual string? Reason { get; set; }

    public virtual DateTime ChangedTime { get; set; }

    public virtual StudentClassChangeType ChangeType { get; set; }

    public Student Student { get; set; }

    public Zaltavan.School.Classes.Class Class { get; set; }

    public StudentClassHistory()
    {

    }

    /// <summary>
    /// ChangedTime is required and is stored exactly as passed; nothing here compares it with other
    /// history entries or with StudentClass dates.
    /// </summary>
    public StudentClassHistory(
        Guid id,
        Guid studentId,
        Guid classId,
        string? reason,
        DateTime changedTime,
        StudentClassChangeType changeType
    )
    {

        Id = id;
        Check.Length(reason, nameof(reason), 128, 0);
        StudentId = studentId;
        ClassId = classId;
        Reason = reason;
        ChangedTime = changedTime;
        ChangeType = changeType;
    }

}
