/*
 * Audited, multi-tenant job entity with a name, display name, description and sort order. The full
 * constructor validates text lengths, and the parameterless one skips all checks.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp;

namespace Zaltavan.School.Staffs;

public class Job : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual string Description { get; set; }

    public virtual int DisplayOrder { get; set; }

    public Job()
    {

    }

    public Job(
        Guid id,
        string name,
        string displayName,
        string description,
        int displayOrder
    ) : base(id)
    {
        // Name must not be null but may be empty, because the minimum length is 0. DisplayName and
        // description may be null. Only values longer than 128, 128 or 256 characters throw
        // ArgumentException.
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
