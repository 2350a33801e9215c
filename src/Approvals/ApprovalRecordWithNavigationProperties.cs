namespace Zaltavan.School.Approvals;

/// <summary>
/// Read model pairing a record with its approval and the approver entry it belongs to.
/// </summary>
public class ApprovalRecordWithNavigationProperties
{
    public ApprovalRecord ApprovalRecord { get; set; }
    public Approver Approval { get; set; }
    public Approver Approver { get; set; }
}
