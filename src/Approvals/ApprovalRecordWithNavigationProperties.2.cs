using Zaltavan.School.Approvals;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.Approvals;

/// <summary>
/// Approval record joined with its related rows; both navigations are typed as Approver.
/// </summary>
public class ApprovalRecordWithNavigationProperties
{
    public ApprovalRecord ApprovalRecord { get; set; } = null!;
    public Approver Approval { get; set; } = null!;
    public Approver Approver { get; set; } = null!;
}
