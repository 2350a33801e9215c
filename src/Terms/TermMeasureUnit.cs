/*
 * Audited, multi-tenant lookup entity that a Term can reference through TermMeasureUnitId. It has
 * a name, display name, description and sort order.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp;

namespace Zaltavan.School.Terms;

public class TermMeasureUnit : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual string Description { get; set; }

    public virtual int DisplayOrder { get; set; }

    public TermMeasureUnit()
    {

    }

    public TermMeasureUnit(
        Guid id,
        string name,
        string displayName,
        string description,
        int displayOrder
    ) : base(id)
    {
        // Name must be non-null but may be empty, and displayName and description may be null.
        // Values longer than 64, 64 or 512 characters throw ArgumentException.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 64, 0);
        Check.Length(displayName, nameof(displayName), 64, 0);
        Check.Length(description, nameof(description), 512, 0);
        Name = name;
        DisplayName = displayName;
        Description = description;
        DisplayOrder = displayOrder;
    }


}
