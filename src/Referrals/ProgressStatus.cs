namespace Zaltavan.School.Referrals;

/// <summary>
/// 进度状态
/// </summary>
public enum ProgressStatus
{
    NotStarted,
    InProgress,
    Completed
}
