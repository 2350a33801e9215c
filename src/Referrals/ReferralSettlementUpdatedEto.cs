/*
 * Payload of the distributed event named for a settlement update. It carries the same fields as
 * the creation event, and ReferralSettlementStateUpdater reads only TenantId and ReferralId.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Referrals
{
    [EventName("School.Referrals.ReferralSettlement.Updated")]
    public class ReferralSettlementUpdatedEto
    {
        public Guid? TenantId { get; set; }
        public Guid ReferralId { get; set; }
        public decimal? SettlementAmount { get; set; }
        public string SettlementNumber { get; set; }
        public PaymentStatus PaymentState { get; set; }
        public Guid? PaymentMethodId { get; set; }
        public Guid? CreatorUserId { get; set; }
    }
}
