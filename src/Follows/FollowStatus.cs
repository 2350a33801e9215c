using System;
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
}
