/*
 * Lists the settlement stages of a referral, from not settled to closed.
 */
namespace Zaltavan.School.Referrals;

/// <summary>
/// 结算状态
/// </summary>
public enum SettlementStatus
{
    NotSettled,
    SettlementInProgress,
    SettledInFull,
    Closed
}
