/*
 * A tenant-scoped, audited category that groups pay units through PayUnitCategoryId, with a name,
 * display name, description and display order.
 */
using System;
using System.Collections.Generic;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayUnitCategory : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string DisplayName { get; set; }
    public virtual string Description { get; set; }
    public virtual int DisplayOrder { get; set; }
    /// <summary>
    /// The inverse of PayUnit.PayUnitCategory; it stays null unless loaded or assigned.
    /// </summary>
    public virtual ICollection<PayUnit> PayUnits { get; set; }
    public PayUnitCategory()
    {
    }

    public PayUnitCategory(
        Guid id,
        string name,
        string displayName,
        string description,
        int displayOrder

        )
    {

        // Name must be non-null and at most 128 characters; display name is capped at 128 and
        // description at 256.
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
