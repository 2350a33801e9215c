/*
 * Tenant-scoped audited grade with a name, code, description, display name and an optional
 * begin/end window. GradeManager treats a grade as current only while the clock lies strictly
 * inside that window.
 */
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System;
namespace Zaltavan.School.Grades;

public class Grade : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }
    public virtual string Code { get; set; }

    public virtual string Description { get; set; }

    public virtual DateTime? BeginTime { get; set; }

    public virtual DateTime? EndTime { get; set; }

    public virtual string DisplayName { get; set; }
    public Grade()
    {}

    public Grade(Guid id, string name, string code, string description, string displayName, DateTime? beginTime=null, DateTime? endTime=null)
    {
        Id = id;
        // Only name is null-checked. Code, description and display name get maximum lengths only
        // (32, 256 and 128 characters).
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(code, nameof(code), 32, 0);
        Check.Length(description, nameof(description), 256, 0);
        Check.Length(displayName, nameof(displayName), 128, 0);
        Name = name;
        Code = code;
        Description = description;
        DisplayName = displayName;
        BeginTime = beginTime;
        EndTime = endTime;
    }

}
