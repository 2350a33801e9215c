namespace Zaltavan.School.Referrals;

/// <summary>
/// 推介类型
/// </summary>
public enum ReferralType
{
    Student,
    Staff,
    Others
}
