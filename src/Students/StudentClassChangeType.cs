namespace Zaltavan.School.Students;

/// <summary>
/// 学生班级变更类型
/// </summary>
public enum StudentClassChangeType
{
    Join,
    Leave
}
