/*
 * A tenant-scoped audited named entry with a display name, description and sort order.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System.ComponentModel.DataAnnotations.Schema;
using Volo.Abp;

namespace Zaltavan.School.Contacts;

public class ContactWay : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string DisplayName { get; set; }
    public virtual string Description { get; set; }
    public virtual int DisplayOrder { get; set; }
    public ContactWay()
    {

    }

    /// <summary>
    /// The name must be non-null and at most 128 characters. The display name may be null or up to
    /// 128, and the description up to 256. The id is assigned directly rather than through the base
    /// constructor.
    /// </summary>
    public ContactWay(Guid id, string name, string displayName, string description, int displayOrder)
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
