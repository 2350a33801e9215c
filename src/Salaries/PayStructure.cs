/*
 * A tenant-scoped, audited pay structure: a named, ordered template whose pay units and per-unit
 * amounts are held in PayStructurePayUnit join rows.
 */
using System;
using System.Collections.Generic;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayStructure : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string DisplayName { get; set; }
    public virtual string Alias { get; set; }
    public virtual string Description { get; set; }
    public virtual int DisplayOrder { get; set; }

    // 导航：连接表集合
    public virtual ICollection<PayStructurePayUnit> PayStructurePayUnits { get; set; }

    /// <summary>
    /// Sets nothing, so none of the length checks below run and the join collection stays null.
    /// </summary>
    public PayStructure()
    {
    }

    public PayStructure(
        Guid id,
        string name,
        string displayName,
        string alias,
        string description,
        int displayOrder
        )
    {

        // Name must be non-null and at most 128 characters. Display name and alias are capped at
        // 128 and description at 256, and with a minimum of 0 those three may be null.
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(displayName, nameof(displayName), 128, 0);
        Check.Length(alias, nameof(alias), 128, 0);
        Check.Length(description, nameof(description), 256, 0);
        Name = name;
        DisplayName = displayName;
        Alias = alias;
        Description = description;
        DisplayOrder = displayOrder;
    }

}
