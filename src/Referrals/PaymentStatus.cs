namespace Zaltavan.School.Referrals;

/// <summary>
/// 付款状态; only Completed counts toward a referral's settled total
/// </summary>
public enum PaymentStatus
{
    Pending,
    Completed,
    Cancelled
}
