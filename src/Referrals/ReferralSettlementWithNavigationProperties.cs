/*
 * Holds a referral settlement together with its referral as one result object.
 */
using Zaltavan.School.Referrals;

namespace Zaltavan.School.Referrals
{
    public class ReferralSettlementWithNavigationProperties
    {
        public ReferralSettlement ReferralSettlement { get; set; }

        public Referral Referral { get; set; }
        
    }
}
