namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假状态
/// </summary>
public enum LeaveStatus
{
    Pending,
    Active,
    Overdue,
    Completed
}
