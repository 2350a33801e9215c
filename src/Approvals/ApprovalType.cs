namespace Zaltavan.School.Approvals;

/// <summary>
/// 审批类型: what the approval (ApprovalId) belongs to
/// </summary>
public enum ApprovalType
{
    Leave,
    LeaveSchool
}
