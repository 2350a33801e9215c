/*
 * Records one referral: progress toward a key result, commission figures, the referrer, and
 * optional links to a student, user and category. Each of the two constructors fills a different
 * subset of properties, and anything the chosen constructor skips keeps its type default.
 * Check.NotNull throws on null. Check.Length throws only when a non-null string is over the limit,
 * so a null note, title or referral name passes.
 */
using JetBrains.Annotations;
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zaltavan.School.Students;

namespace Zaltavan.School.Referrals;

/// <summary>
/// 推介
/// </summary>
public class Referral : AuditedEntity<Guid>,IMultiTenant
{
    /// <summary>
    /// 租户ID
    /// </summary>
    public virtual Guid? TenantId { get; set; }

    /// <summary>
    /// 关键成果
    /// </summary>
    public virtual string KeyResult { get; set; }

    /// <summary>
    /// 目标初始值
    /// </summary>
    public virtual int ProgressInitialValue { get; set; }

    /// <summary>
    /// 目标当前值
    /// </summary>
    public virtual int ProgressCurrentValue { get; set; }

    /// <summary>
    /// 目标终值
    /// </summary>
    public virtual int ProgressTargetValue { get; set; }

    /// <summary>
    /// 进度状态
    /// </summary>
    public virtual ProgressStatus ProgressState { get; set; }

    /// <summary>
    /// 计提比例%
    /// </summary>
    public virtual double Proportion { get; set; }

    /// <summary>
    /// Point is set by both constructors, and nothing here ties it to Proportion or limits its
    /// range.
    /// </summary>
    public virtual double Point { get; set; }

    /// <summary>
    /// 基本提成金额
    /// </summary>
    public virtual decimal BasicAmount { get; set; }

    /// <summary>
    /// 推介人ID
    /// </summary>
    public virtual Guid? ReferrerId { get; set; }

    /// <summary>
    /// 推介人姓名
    /// </summary>
    public virtual string ReferralName { get; set; }

    /// <summary>
    /// 推介类型
    /// </summary>
    public virtual ReferralType ReferralType { get; set; }

    /// <summary>
    /// Title and Note are set only by the second constructor.
    /// </summary>
    public virtual string Title { get; set; }
    public virtual string Note { get; set; }
    /// <summary>
    /// No constructor sets ReferralNumber or PaymentState, so they start as null and the enum
    /// default.
    /// </summary>
    public virtual string ReferralNumber { get; set; }
    public virtual ReferralState ReferralState { get; set; }
    public virtual PaymentStatus PaymentState { get; set; }
    public virtual DateTime ReferralDate { get; set; }
    /// <summary>
    /// This is separate from the CreatorId that comes from AuditedEntity, and no constructor sets
    /// it.
    /// </summary>
    public virtual Guid? CreatorUserId { get; set; }

    /// <summary>
    /// 结算状态. Closed is left untouched by the settlement event handlers; they only switch between
    /// SettlementInProgress and SettledInFull while it is not Closed.
    /// </summary>
    public virtual SettlementStatus SettlementState { get; set; }

    /// <summary>
    /// StudentId is the key and Student is its navigation; both are optional.
    /// </summary>
    public Guid? StudentId { get; set; }
    public Student Student { get; set; }

    /// <summary>
    /// Unlike the student and category links, AppUserId has no navigation property here.
    /// </summary>
    public Guid? AppUserId { get; set; }

    public Guid? ReferralCategoryId { get; set; }
    public ReferralCategory ReferralCategory { get; set; }

    /// <summary>
    /// Leaves every property at its default, with no validation.
    /// </summary>
    public Referral()
    {

    }

    /// <summary>
    /// Builds a referral from progress and commission values; its student, user, category, date,
    /// note and title stay unset.
    /// </summary>
    public Referral(Guid id, string keyResult, int progressInitialValue, int progressCurrentValue, int progressTargetValue, ProgressStatus progressState, double proportion, double point, decimal basicAmount, string referralName, ReferralType referralType, SettlementStatus settlementState, Guid? referrerId = null)
    {
        Id = id;
        // The null check runs first, so a null keyResult throws ArgumentNullException, while a
        // 257-character one fails the length check instead.
        Check.NotNull(keyResult, nameof(keyResult));
        Check.Length(keyResult, nameof(keyResult), 256);
        // Because Check.Length lets null through, referralName may be null.
        Check.Length(referralName, nameof(referralName), 128);
        KeyResult = keyResult;
        ProgressInitialValue = progressInitialValue;
        ProgressCurrentValue = progressCurrentValue;
        ProgressTargetValue = progressTargetValue;
        ProgressState = progressState;
        Proportion = proportion;
        Point = point;
        BasicAmount = basicAmount;
        ReferralName = referralName;
        ReferralType = referralType;
        SettlementState = settlementState;
        ReferrerId = referrerId;
    }

    /// <summary>
    /// Note and title are capped at ReferralConst.NoteMaxLength and TitleMaxLength.
    /// </summary>
    public Referral(
        Guid id,
        [CanBeNull] decimal basicAmount,
        DateTime referralDate,
        [CanBeNull] double point,
        [CanBeNull] Guid? studentId,
        [CanBeNull] string note,
        [CanBeNull] Guid? appUserId,
        [CanBeNull] Guid? referralCategoryId,
        [CanBeNull] ReferralState referralState,
        [CanBeNull] string title)
    {
        Id = id;
        BasicAmount = basicAmount;
        ReferralDate = referralDate;
        // Check.Length returns its argument, which allows validation and assignment in one step.
        Note = Check.Length(note, nameof(note), ReferralConst.NoteMaxLength);
        Point = point;
        StudentId = studentId;
        AppUserId = appUserId;
        ReferralCategoryId = referralCategoryId;
        ReferralState = referralState;
        Title = Check.Length(title, nameof(title), ReferralConst.TitleMaxLength);
    }
}
