namespace Zaltavan.School.Approvals;

/// <summary>
/// 审批状态
/// </summary>
public enum ApprovalStatus
{
    Pending,
    Approved,
    Rejected
}
