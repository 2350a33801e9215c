using JetBrains.Annotations;
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Referrals;
/// <summary>
/// Referral Settlement is the main tracking document for the settlement of a referral. 
/// Since the settlement of a referral could be distributed to several times, the amount, state of the payment of the referral will also be stored in this entity.
/// </summary>
public class ReferralSettlement : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// Null amounts add nothing to the sum of completed settlements.
    /// </summary>
    public virtual decimal? SettlementAmount { get; set; }
    public virtual string SettlementNumber { get; set; }
    /// <summary>
    /// Only Completed settlements count toward the referral's settled amount.
    /// </summary>
    public virtual PaymentStatus PaymentState { get; set; } 
    public virtual Guid? PaymentMethodId { get; set; }
    public virtual Guid ReferralId { get; set; }
    public Referral Referral { get; set; }
    public virtual Guid? CreatorUserId { get; set; }
    public ReferralSettlement()
    {

    }
     
    /// <summary>
    /// Unlike Referral, no length checks run here; the amount may be null and is then left out of
    /// the settled total.
    /// </summary>
    public ReferralSettlement(
        Guid id, 
        [CanBeNull] decimal? settlementAmount, 
        [CanBeNull] string settlementNumber,
        PaymentStatus paymentState,
        [CanBeNull] Guid? paymentMethodId,
        Guid referralId)
        {
            Id = id;
            SettlementAmount = settlementAmount;
            SettlementNumber = settlementNumber;
            PaymentState = paymentState;
            PaymentMethodId = paymentMethodId;
            ReferralId = referralId; 
        }
}
