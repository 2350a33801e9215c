using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Follows;

/// <summary>
/// Follow-up status of a tenant, referenced from Follow through FollowStatusId.
/// </summary>
public class FollowStatus : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual bool IsPreSelected { get; set; }
    public virtual int DisplayOrder { get; set; }
    public FollowStatus()
    {

    }

    /// <summary>
    /// Name must not be null and stays within 128 characters.
    /// </summary>
    public FollowStatus(Guid id, string name, bool isPreSelected, int displayOrder)
    {
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Name = name;
        IsPreSelected = isPreSelected;
        DisplayOrder = displayOrder;
    }
}
