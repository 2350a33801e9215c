/*
 * Payload of the settlement-deleted distributed event, whose TenantId and ReferralId the state
 * updater uses to recompute the referral's settlement state.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Referrals
{
    [EventName("School.Referrals.ReferralSettlement.Deleted")]
    public class ReferralSettlementDeletedEto
    {
        public Guid? TenantId { get; set; }
        public Guid ReferralId { get; set; }
        public Guid? CreatorUserId { get; set; }
    }
}
