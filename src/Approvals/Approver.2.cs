using System;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Domain.Entities.Auditing;

namespace Zaltavan.School.Approvals;

/// <summary>
/// One approver's part in an approval: its type, status, comment and record.
/// </summary>
public class Approver : FullAuditedAggregateRoot<Guid>
{ 
    public ApprovalType? Type { get; set; }
    public ApprovalStatus State { get; set; }
    public string? Comment { get; set; }
    public string? Record { get; set; }

    public Guid ApprovalId { get; set; }
    public Guid ApproverId { get; set; }
}
