/*
 * A tenant-scoped audited class with a name, code, display name, description, active flag, sort
 * order and optional ClassCategoryId. It also holds collections of its staff links, student links
 * and student history entries.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System.ComponentModel.DataAnnotations.Schema;
using Zaltavan.School.Students;
using Volo.Abp;

namespace Zaltavan.School.Classes;

public class Class : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string Code { get; set; }
    public virtual string DisplayName { get; set; }
    public virtual string Description { get; set; }
    public virtual bool IsActive { get; set; }
    public virtual int DisplayOrder { get; set; }
    public Guid? ClassCategoryId { get; set; }

    /// <summary>
    /// Neither constructor creates these collections, so they stay null until they are set or
    /// loaded with the class.
    /// </summary>
    public virtual ICollection<ClassStaff> ClassStaffs { get; set; }
    public virtual ICollection<StudentClass> StudentClasses { get; set; }
    public virtual ICollection<StudentClassHistory> StudentClassHistories { get; set; }

    public Class()
    {

    }

    /// <summary>
    /// Only the name must be non-null. The limits are 128 characters for name and display name, 32
    /// for code and 256 for description. ClassCategoryId is left null here.
    /// </summary>
    public Class(Guid id, string name, string code, string displayName, string description, bool isActive, int displayOrder)
    {
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(code, nameof(code), 32, 0);
        Check.Length(displayName, nameof(displayName), 128, 0);
        Check.Length(description, nameof(description), 256, 0);
        Name = name;
        Code = code;
        DisplayName = displayName;
        Description = description;
        IsActive = isActive;
        DisplayOrder = displayOrder;
    }
}
