/*
 * Audited, multi-tenant term entity with a name, display name, description, code, integer period,
 * TermType and sort order, plus an optional link by id to a TermMeasureUnit.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp;

namespace Zaltavan.School.Terms;

public class Term : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string DisplayName { get; set; }

    public virtual string Description { get; set; }

    public virtual string Code { get; set; }

    public virtual int Period { get; set; }

    public virtual TermType TermType { get; set; }

    public virtual int DisplayOrder { get; set; }

    /// <summary>
    /// The constructor never sets this, so a new Term has no measure unit until the id is assigned
    /// afterwards.
    /// </summary>
    public Guid? TermMeasureUnitId { get; set; }

    public Term()
    {

    }

    public Term(
        Guid id,
        string name,
        string displayName,
        string description,
        string code,
        int period,
        TermType termType,
        int displayOrder
    ) : base(id)
    {
        // Name must be non-null but may be empty, and the other strings may be null. Lengths over
        // 64, 64, 512 and 32 characters throw ArgumentException. Period and DisplayOrder are
        // stored unchecked.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 64, 0);
        Check.Length(displayName, nameof(displayName), 64, 0);
        Check.Length(description, nameof(description), 512, 0);
        Check.Length(code, nameof(code), 32, 0);
        Name = name;
        DisplayName = displayName;
        Description = description;
        Code = code;
        Period = period;
        TermType = termType;
        DisplayOrder = displayOrder;
    }


}
