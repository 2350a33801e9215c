/*
 * A tenant-scoped pay unit, the reusable kind of pay line that pay structures include through join
 * rows, optionally grouped under a PayUnitCategory.
 */
using System;
using System.Collections.Generic;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

/// <summary>
/// Full auditing adds ABP soft deletion, so deleted units are marked and filtered out of queries by
/// default.
/// </summary>
public class PayUnit: FullAuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string Alias { get; set; }
    public virtual string DisplayName { get; set; }
    public virtual PayUnitType PayUnitType { get; set; }

    // 写入时使用的外键
    public Guid? PayUnitCategoryId { get; set; }  // 支持可空
    // 读取时使用的导航
    public PayUnitCategory PayUnitCategory { get; set; }
    // 导航：连接表集合
    public virtual ICollection<PayStructurePayUnit> PayStructurePayUnits { get; set; }
    public PayUnit()
    {
    }

    /// <summary>
    /// Only the name is checked, for non-null and at most 128 characters; the category stays unset.
    /// </summary>
    public PayUnit(
        Guid id,
        string name,
        string alias,
        string displayName,
        PayUnitType payUnitType
        )
    {

        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Name = name;
        Alias = alias;
        DisplayName = displayName;
        PayUnitType = payUnitType;
    }
}
