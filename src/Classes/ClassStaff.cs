/*
 * Links a staff member to a class by ClassId and StaffId. It carries separate flags for class
 * adviser, head teacher and assistant teacher, along with an optional subject id, a description
 * and a sort order.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System.ComponentModel.DataAnnotations.Schema;
using Zaltavan.School.Staffs;
using Volo.Abp;

namespace Zaltavan.School.Classes;

public class ClassStaff : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual bool IsClassAdviser { get; set; }
    public virtual bool IsHeadTeacher { get; set; }
    public virtual bool IsAssistantTeacher { get; set; }
    public virtual string Description { get; set; }
    public virtual int DisplayOrder { get; set; }
    public virtual Guid? SubjectId { get; set; }

    public Guid ClassId { get; set; }
    public Guid StaffId { get; set; }

    public Class Class { get; set; }
    public Staff Staff { get; set; }

    /// <summary>
    /// This constructor is protected, so code outside derived types must go through the full
    /// constructor.
    /// </summary>
    protected ClassStaff()
    {

    }

    /// <summary>
    /// The three role flags are not checked against each other, so any combination is accepted,
    /// including all true. The Class and Staff navigation properties are left unset.
    /// </summary>
    public ClassStaff(Guid id, Guid classId, Guid staffId, bool isClassAdviser, bool isHeadTeacher, bool isAssistantTeacher, int displayOrder, string description = null, Guid? subjectId = null)
    {
        Id = id;
        Check.Length(description, nameof(description), 256, 0);
        IsClassAdviser = isClassAdviser;
        IsHeadTeacher = isHeadTeacher;
        IsAssistantTeacher = isAssistantTeacher;
        DisplayOrder = displayOrder;
        Description = description;
        SubjectId = subjectId;
        ClassId = classId;
        StaffId = staffId;
    }
}
