/*
 * A tenant-scoped audited entity for one approver's entry: the approval type, the current
 * ApprovalStatus, a comment and a record text. It is tied to an approval by ApprovalId and to a
 * person by ApproverId. The full constructor fills every field, while the parameterless one leaves
 * them all at their defaults.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals;

public class Approver : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual ApprovalType ApprovalType { get; set; }

    public virtual ApprovalStatus ApprovalState { get; set; }

    public virtual string ApprovalComment { get; set; }

    public virtual string ApprovalRecord { get; set; }

    public virtual Guid ApprovalId { get; set; }

    public Guid ApproverId { get; set; }

    public Approver()
    {
    }

    public Approver(
        Guid id,
        ApprovalType approvalType,
        ApprovalStatus approvalState,
        string approvalComment,
        string approvalRecord,
        Guid approvalId,
        Guid approverId
    ) : base(id)
    {
        // Both texts may be null or empty but must not exceed 128 characters. A longer one throws
        // ArgumentException before any property is set.
        Check.Length(approvalComment, nameof(approvalComment), 128, 0);
        Check.Length(approvalRecord, nameof(approvalRecord), 128, 0);
        ApprovalType = approvalType;
        ApprovalState = approvalState;
        ApprovalComment = approvalComment;
        ApprovalRecord = approvalRecord;
        ApprovalId = approvalId;
        ApproverId = approverId;
    }
}
