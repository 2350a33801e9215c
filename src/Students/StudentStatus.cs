namespace Zaltavan.School.Students;

/// <summary>
/// 学生状态. UnderLeave is set when a leave that has already begun is created; OnLeave when the
/// leave check job activates a pending leave. Values are compared as ints in queries.
/// </summary>
public enum StudentStatus
{
    InSchool,
    UnderLeave,
    OnLeave,
    Hospitalization,
    LeaveOfAbsence,
    Resignation,
    Graduation
}
