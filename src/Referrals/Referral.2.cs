using JetBrains.Annotations;
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Identity;
using Volo.Abp.Data;
using Zaltavan.School.Students;

namespace Zaltavan.School.Referrals;
 
/// <summary>
/// Referral whose payout is settled through one or more ReferralSettlement rows; its
/// SettlementState is driven by ReferralSettlementStateUpdater from the completed settlement total.
/// </summary>
public class Referral : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Title { get; set; }
    public virtual string Note { get; set; }
    public virtual decimal BasicAmount { get; set; }
    /// <summary>
    /// Percentage of BasicAmount that may be settled; for example, BasicAmount 1000 with Point 15
    /// allows a maximum settlement of 150.
    /// </summary>
    public virtual float Point { get; set; }   
    public virtual string ReferralNumber { get; set; }
    public virtual ReferralState ReferralState { get; set; }
    /// <summary>
    /// Closed is left untouched by the settlement event handlers; they only switch between
    /// SettlementInProgress and SettledInFull while it is not Closed.
    /// </summary>
    public virtual SettlementStatus SettlementState { get; set; }
    public virtual PaymentStatus PaymentState { get; set; }
    public virtual DateTime ReferralDate { get; set; }
    public Guid? ReferralCategoryId { get; set; }
    public ReferralCategory ReferralCategory { get; set; }

    public virtual Guid? AppUserId { get; set; }

    public Guid? StudentId { get; set; }
    public Student Student { get; set; }
    public virtual Guid? CreatorUserId { get; set; }
    /// <summary>
    /// Parameterless constructor for the ORM and deserialization; it runs no length checks.
    /// </summary>
    public Referral()
    {

    }

    /// <summary>
    /// Constructed by UpdateReferralDetailDto class 
    /// </summary>
    /// <param name="id">Referral entity's id</param>
    /// <param name="basicAmount">Basic amount of the referral</param>
    /// <param name="referralDate">The date of the referral</param>
    /// <param name="point">The settlement point of the referral</param>
    /// <param name="studentId">The id of the student</param> 
    /// <param name="note">The note of the referral</param>
    /// <param name="appUserId">The id of the app user system personnel</param> 
    /// <param name="referralCategoryId">The id of referral category</param>
    /// <param name="referralState">The state of the referral </param>
    /// <param name="title">The title of the referral</param>
    public Referral(
        Guid id,    
        [CanBeNull] decimal basicAmount,
        DateTime referralDate, 
        [CanBeNull] float point,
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
            // Check.Length throws when the note is longer than ReferralConst.NoteMaxLength.
            Note = Check.Length(note, nameof(note), ReferralConst.NoteMaxLength);
            Point = point;
            StudentId = studentId;
            AppUserId = appUserId;
            ReferralCategoryId = referralCategoryId;
            ReferralState = referralState;
            // Check.Length throws when the title is longer than ReferralConst.TitleMaxLength.
            Title = Check.Length(title, nameof(title), ReferralConst.TitleMaxLength);
        }     
    
}
