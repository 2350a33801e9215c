namespace Zaltavan.School.RewardPoints;

/// <summary>
/// 积分类型
/// </summary>
public enum RewardPointType
{
    Standard,
    Registration,
    Purchase
}
