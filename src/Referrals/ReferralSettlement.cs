using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Referrals;

/// <summary>
/// 推介佣金结算
/// </summary>
public class ReferralSettlement : AuditedEntity<Guid>,IMultiTenant
{
    /// <summary>
    /// 租户ID
    /// </summary>
    public virtual Guid? TenantId { get; set; }

    /// <summary>
    /// The referral this settlement pays; set by the referral-taking constructor.
    /// </summary>
    public virtual Guid ReferralId { get; set; }
    public Referral Referral { get; set; }
    public virtual Guid? CreatorUserId { get; set; }

    /// <summary>
    /// 结算编号
    /// </summary>
    public virtual string SettlementNumber { get; set; }
    /// <summary>
    /// 结算金额
    /// </summary>
    public virtual decimal? SettlementAmount { get; set; }
    /// <summary>
    /// 应退款金额
    /// </summary>
    public virtual decimal? RefundedAmount { get; set; }

    /// <summary>
    /// 结算状态
    /// </summary>
    public virtual PaymentStatus PaymentState { get; set; }

    /// <summary>
    /// 付款方式。现金、网银、微信等
    /// </summary>
    public virtual Guid? PaymentMethodId { get; set; }

    /// <summary>
    /// 付款时间
    /// </summary>
    public virtual DateTime? PaidTime { get; set; }
    
    /// <summary>
    /// 备注
    /// </summary>
    public virtual string Description { get; set; }

    /// <summary>
    /// Neither constructor creates this collection, so it is null until loaded or assigned.
    /// </summary>
    public virtual ICollection<ReferralSettlementNote> ReferralSettlementNotes { get; set; }

    public ReferralSettlement()
    {

    }

    /// <summary>
    /// settlementNumber is required and at most 128 characters; description is also capped at 128.
    /// Amounts, payment method and paid time default to null.
    /// </summary>
    public ReferralSettlement(Guid id, string settlementNumber, PaymentStatus paymentState, string description, decimal? settlementAmount = null, decimal? refundedAmount = null, Guid? paymentMethodId = null, DateTime? paidTime = null)
    {
        Id = id;
        Check.NotNull(settlementNumber, nameof(settlementNumber));
        Check.Length(settlementNumber, nameof(settlementNumber), 128);
        Check.Length(description, nameof(description), 128);
        SettlementNumber = settlementNumber;
        PaymentState = paymentState;
        Description = description;
        SettlementAmount = settlementAmount;
        RefundedAmount = refundedAmount;
        PaymentMethodId = paymentMethodId;
        PaidTime = paidTime;
    }

    /// <summary>
    /// Runs no length checks; a null amount is left out of the settled total.
    /// </summary>
    public ReferralSettlement(Guid id, [CanBeNull] decimal? settlementAmount, [CanBeNull] string settlementNumber, PaymentStatus paymentState, [CanBeNull] Guid? paymentMethodId, Guid referralId)
    {
        Id = id;
        SettlementAmount = settlementAmount;
        SettlementNumber = settlementNumber;
        PaymentState = paymentState;
        PaymentMethodId = paymentMethodId;
        ReferralId = referralId;
    }
}
