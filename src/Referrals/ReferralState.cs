namespace Zaltavan.School.Referrals;

/// <summary>
/// 推介状态
/// </summary>
public enum ReferralState
{
    Pending,
    Approved,
    Rejected
}
