using System;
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
}
