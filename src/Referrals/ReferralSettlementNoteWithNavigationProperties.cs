/*
 * Holds a settlement note together with the referral settlement it belongs to, as one result
 * object.
 */
using Zaltavan.School.Referrals;

namespace Zaltavan.School.Referrals
{
    public class ReferralSettlementNoteWithNavigationProperties
    {
        public ReferralSettlementNote ReferralSettlementNote { get; set; }

        public ReferralSettlement ReferralSettlement { get; set; }
        
    }
}
