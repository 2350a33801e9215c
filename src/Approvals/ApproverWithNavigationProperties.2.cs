using Zaltavan.School.Approvals;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.Approvals;

/// <summary>
/// Approver joined with related rows; all three navigations are typed as Approver.
/// </summary>
public class ApproverWithNavigationProperties
{
    public Approver Approver { get; set; } = null!;
    public Approver Approval { get; set; } = null!;
    public Approver Approver1 { get; set; } = null!;
}
