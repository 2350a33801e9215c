/*
 * Tenant-scoped audited follow-up entry recording what happened, when it happened, an optional
 * next follow-up time, its source and classifications, and optional ids for the way, status,
 * student and user involved. It also holds the comments attached to it. The empty constructor
 * leaves everything unset; the other one validates text lengths before assigning.
 */
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System;
using System.Collections.Generic;
namespace Zaltavan.School.Follows;

public class Follow : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Record { get; set; }

    public virtual DateTime FollowUpTime { get; set; }
    public virtual DateTime? NextFollowUpTime { get; set; }

    public virtual string Source { get; set; }

    public virtual SourceType SourceType { get; set; }

    public virtual RecordType RecordType { get; set; }

    public Guid? FollowUpWayId { get; set; }

    public Guid? FollowStatusId { get; set; }

    public Guid? StudentId { get; set; }

    public Guid? AppUserId { get; set; }

    public virtual ICollection<Comment> Comments { get; set; }

    public Follow()
    {}

    public Follow(Guid id, string record, DateTime followUpTime, string source, SourceType sourceType, RecordType recordType, DateTime? nextFollowUpTime=null)
    {
        Id = id;
        // Record must be non-null and at most 256 characters; source gets only the 128-character
        // length check, so a null source is not rejected by a null check here.
        Check.NotNull(record, nameof(record));
        Check.Length(record, nameof(record), 256, 0);
        Check.Length(source, nameof(source), 128, 0);
        Record = record;
        FollowUpTime = followUpTime;
        Source = source;
        SourceType = sourceType;
        RecordType = recordType;
        NextFollowUpTime = nextFollowUpTime;
    }

}
