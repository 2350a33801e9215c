/*
 * A tenant-scoped audited category that classes point to through ClassCategoryId, with a name,
 * display name, description and sort order.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System.ComponentModel.DataAnnotations.Schema;
using Volo.Abp;

namespace Zaltavan.School.Classes;

public class ClassCategory : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string DisplayName { get; set; }
    public virtual string Description { get; set; }
    public virtual int DisplayOrder { get; set; }
    public ClassCategory()
    {

    }

    /// <summary>
    /// The name must be non-null and at most 128 characters. The display name may be null or up to
    /// 128, the description up to 256, and DisplayOrder is stored without any check.
    /// </summary>
    public ClassCategory(Guid id, string name, string displayName, string description, int displayOrder)
    {
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(displayName, nameof(displayName), 128, 0);
        Check.Length(description, nameof(description), 256, 0);
        Name = name;
        DisplayName = displayName;
        Description = description;
        DisplayOrder = displayOrder;
    }
}
