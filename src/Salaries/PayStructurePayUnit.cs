/*
 * A tenant-scoped, audited join row that links one pay structure to one pay unit and holds that
 * unit's base amount, factor, display order and behaviour flags inside the structure.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class PayStructurePayUnit : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid PayStructureId { get; set; }
    public virtual Guid PayUnitId { get; set; }
    /// <summary>
    /// BaseAmount times Factor is this row's contribution to the structure total.
    /// </summary>
    public virtual decimal BaseAmount { get; set; }
    public virtual decimal Factor { get; set; }
    public virtual bool IsAutomaticallyCalculateEnabled { get; set; }
    public virtual int DisplayOrder { get; set; }
    public virtual bool IsDeduction { get; set; }
    public virtual bool KeepDueSameAsActual { get; set; }
    /// <summary>
    /// When true, PayStructureManager.GetTotalPayAmount leaves this row's BaseAmount × Factor out
    /// of the structure total.
    /// </summary>
    public virtual bool NotIncludedInTotal { get; set; }

    // 导航：通过 PayStructureId / PayUnitId 关联
    public PayStructure PayStructure { get; set; }
    public PayUnit PayUnit { get; set; }
    public PayStructurePayUnit()
    {
    }

    /// <summary>
    /// Nothing is validated: ids may be Guid.Empty, amounts may be negative, and duplicate
    /// structure–unit pairs are not prevented here.
    /// </summary>
    public PayStructurePayUnit(
        Guid id,
        Guid payStructureId,
        Guid payUnitId,
        decimal baseAmount,
        decimal factor,
        bool isAutomaticallyCalculateEnabled,
        int displayOrder,
        bool isDeduction,
        bool keepDueSameAsActual,
        bool notIncludedInTotal
        )
    {

        Id = id;
        PayStructureId = payStructureId;
        PayUnitId = payUnitId;
        BaseAmount = baseAmount;
        Factor = factor;
        IsAutomaticallyCalculateEnabled = isAutomaticallyCalculateEnabled;
        DisplayOrder = displayOrder;
        IsDeduction = isDeduction;
        KeepDueSameAsActual = keepDueSameAsActual;
        NotIncludedInTotal = notIncludedInTotal;
    }
}
