using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Follows;

/// <summary>
/// Way of following up (phone, visit, ...) of a tenant, referenced from Follow through FollowUpWayId.
/// </summary>
public class FollowUpWay : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string Description { get; set; }
    public virtual int DisplayOrder { get; set; }
    public FollowUpWay()
    {

    }

    /// <summary>
    /// Name must not be null and stays within 128 characters; description may be null, capped at 256.
    /// </summary>
    public FollowUpWay(Guid id, string name, string description, int displayOrder)
    {
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(description, nameof(description), 256, 0);
        Name = name;
        Description = description;
        DisplayOrder = displayOrder;
    }
}
