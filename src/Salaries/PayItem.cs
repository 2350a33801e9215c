/*
 * A tenant-scoped, audited pay line that holds a name, base amount, factor, amount due and amount
 * actually paid, with optional links to a salary, a pay unit and a pay structure row.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayItem : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual decimal BaseAmount { get; set; }
    public virtual decimal Factor { get; set; }
    public virtual decimal Due { get; set; }
    public virtual decimal ActualPaid { get; set; }

    public virtual int DisplayOrder { get; set; }

    public Guid? SalaryId { get; set; }

    public Guid? PayUnitId { get; set; }
    public Guid? PayStructurePayUnitId { get; set; }

    public Salary Salary { get; set; }

    public PayItem()
    {
    }

    public PayItem(
        Guid id,
        string name,
        decimal baseAmount,
        decimal factor,
        decimal due,
        decimal actualPaid,
        int displayOrder
        )
    {

        // Only the name is validated: it must be non-null and at most 128 characters. The amounts
        // are stored as given, Due is not derived from BaseAmount and Factor, and SalaryId,
        // PayUnitId and PayStructurePayUnitId stay null.
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Name = name;
        BaseAmount = baseAmount;
        Factor = factor;
        Due = due;
        ActualPaid = actualPaid;
        DisplayOrder = displayOrder;
    }
}
