namespace Zaltavan.School.RewardPoints;

/// <summary>
/// 积分激活延迟周期; the value is the id stored in School.RewardPoints.ActivationDelayPeriodId,
/// whose default "1" is Hour.
/// </summary>
public enum RewardPointsActivatingDelayPeriod
{
    Hour = 1,
    Day = 2
}
