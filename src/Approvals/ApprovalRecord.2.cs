using System;
using Volo.Abp.Domain.Entities.Auditing;

namespace Zaltavan.School.Approvals;

/// <summary>
/// One approval action, linked to the approval it belongs to and to the user who acted.
/// </summary>
public class ApprovalRecord : FullAuditedAggregateRoot<Guid>
{
    public string? Record { get; set; }
    public string? Comment { get; set; }
    public Guid ApprovalId { get; set; }
    public Guid ApproverId { get; set; }
}
