/*
 * Defines a tenant-scoped, audited campus record whose main constructor validates the name and
 * text lengths before it copies its arguments into properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Schools;

/// <summary>
/// 校区实体类
/// </summary>
public class SchoolUnit : AuditedEntity<Guid>, IMultiTenant
{
    /// <summary>
    /// 租户Id
    /// </summary>
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// 校区名称，后台管理使用
    /// </summary>
    public virtual string Name { get; set; }
    /// <summary>
    /// 校区全称
    /// </summary>
    public virtual string FullName { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public virtual string Description { get; set; }
    /// <summary>
    /// 排序的数字越小排序靠前，如1，2，3，4，5，6
    /// </summary>
    public virtual int DisplayOrder { get; set; }

    /// <summary>
    /// Public and without checks, unlike the grade entity, so an instance can exist with a null
    /// Name.
    /// </summary>
    public SchoolUnit()
    {
    }

    public SchoolUnit(Guid id, string name, string fullName, string description, int displayOrder)
    {
        Id = id;
        // NotNull runs first, so a null name fails here. The limits are 128 for the name, 128 for
        // the full name and 512 for the description, and a null full name or description passes
        // Check.Length.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128);
        Check.Length(fullName, nameof(fullName), 128);
        Check.Length(description, nameof(description), 512);
        Name = name;
        FullName = fullName;
        Description = description;
        DisplayOrder = displayOrder;
    }
}
