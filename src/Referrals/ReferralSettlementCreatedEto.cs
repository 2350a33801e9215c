/*
 * Payload of the distributed event named for a created referral settlement.
 * ReferralSettlementStateUpdater reads only its TenantId and ReferralId and does not use the
 * amount or payment fields.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Referrals
{
    [EventName("School.Referrals.ReferralSettlement.Created")]
    public class ReferralSettlementCreatedEto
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
