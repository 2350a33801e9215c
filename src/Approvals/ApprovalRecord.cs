/*
 * A tenant-scoped audited entity holding one record text and one comment, linked to an approval by
 * ApprovalId.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals;

public class ApprovalRecord : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Record { get; set; }

    public virtual string Comment { get; set; }

    public virtual Guid ApprovalId { get; set; }

    public Guid ApproverId { get; set; }

    public ApprovalRecord()
    {
    }

    /// <summary>
    /// ApproverId is not among the parameters, so it stays Guid.Empty until a caller sets it
    /// afterwards.
    /// </summary>
    public ApprovalRecord(
        Guid id,
        string record,
        string comment,
        Guid approvalId
    ) : base(id)
    {
        // Null or empty text passes this check, but anything over 128 characters throws
        // ArgumentException.
        Check.Length(record, nameof(record), 128, 0);
        Check.Length(comment, nameof(comment), 128, 0);
        Record = record;
        Comment = comment;
        ApprovalId = approvalId;
    }
}
