/*
 * Tenant-scoped audited comment entity holding a title, content, an optional parent comment id and
 * an optional link to a Follow. Only the parameterised constructor applies length limits.
 */
using Volo.Abp;
using Zaltavan.School.Follows;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System;
namespace Zaltavan.School.Follows;

public class Comment : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Title { get; set; }
    public virtual string Content { get; set; }

    public virtual Guid? ParentId { get; set; }

    public Guid? FollowId { get; set; }

    public Follow? Follow { get; set; }

    public Comment()
    {}

    public Comment(Guid id, string title, string content, Guid? parentId=null)
    {
        Id = id;
        // A title over 128 characters throws here, before any field is assigned; content is capped
        // at 256 the same way.
        Check.Length(title, nameof(title), 128, 0);
        Check.Length(content, nameof(content), 256, 0);
        Title = title;
        Content = content;
        ParentId = parentId;
    }

}
