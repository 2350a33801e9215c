/*
 * Names why a leave record changed: created, activated, extended, overdue or completed.
 */
namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假变更原因
/// </summary>
public enum LeaveChangeReason
{
    Created,
    Activated,
    Extended,
    Overdue,
    Completed
}
