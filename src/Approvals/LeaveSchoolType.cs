/*
 * Lists the kinds of leave-school request that the leave-school event objects carry.
 */
namespace Zaltavan.School.Approvals;

/// <summary>
/// 离校类型
/// </summary>
public enum LeaveSchoolType
{
    SeekMedicalAttention,
    ApplyForaLeaveofAbsence,
    Resignation,
    Graduation
}
