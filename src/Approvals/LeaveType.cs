namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假类型; names are localization keys (Enum:LeaveType.&lt;Name&gt;)
/// </summary>
public enum LeaveType
{
    Personal,
    Sick,
    Other
}
