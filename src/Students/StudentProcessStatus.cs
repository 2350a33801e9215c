namespace Zaltavan.School.Students;

/// <summary>
/// 学生办理状态
/// </summary>
public enum StudentProcessStatus
{
    Pending,
    InProgress,
    Completed
}
