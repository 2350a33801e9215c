/*
 * Audited, tenant-scoped entity holding a free-text note that can be linked to a referral
 * settlement through ReferralSettlementId and its navigation property. The parameterised
 * constructor throws unless the note is non-null and at most 256 characters long.
 */
using JetBrains.Annotations;
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementNote : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Note { get; set; }
    public Guid? ReferralSettlementId { get; set; }
    public ReferralSettlement ReferralSettlement { get; set; }
    public ReferralSettlementNote()
    {

    }

    public ReferralSettlementNote(
        Guid id, 
        string note)
        {
            Id = id;
            Check.NotNull(note, nameof(note));
            Check.Length(note, nameof(note), 256, 0);
            Note = note;
        }
}
