/*
 * A tenant-scoped audited building with a name, description, Storey value, location, status and
 * usage type, optionally tied to OUId.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Buildings;

public class Building : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string Description { get; set; }

    public virtual int Storey { get; set; }

    public virtual string Location { get; set; }

    public virtual BuildingStatus State { get; set; }

    public virtual BuildingUsageType UsageType { get; set; }
    
    // 部门标识
    public virtual Guid? OUId { get; set; }

    public Building()
    {

    }

    /// <summary>
    /// Only the name must be non-null; description and location may be null. Name and location are
    /// capped at 128 characters and description at 256. Storey is taken as given, with no range
    /// check.
    /// </summary>
    public Building(Guid id, string name, string description, int storey, string location, BuildingStatus state, BuildingUsageType usageType, Guid? oUId = null)
    {
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(description, nameof(description), 256, 0);
        Check.Length(location, nameof(location), 128, 0);
        Name = name;
        Description = description;
        Storey = storey;
        Location = location;
        State = state;
        UsageType = usageType;
        OUId = oUId;
    }
}
