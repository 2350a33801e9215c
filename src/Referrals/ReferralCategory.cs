/*
 * Defines a tenant-scoped lookup entity that a Referral can point to through ReferralCategoryId.
 * Its constructor checks string lengths: name is required and at most 128 characters, alias and
 * display name at most 128, code at most 32 and description at most 256.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Referrals;

/// <summary>
/// 推介类型
/// </summary>
public class ReferralCategory : AuditedEntity<Guid>,IMultiTenant
{
    /// <summary>
    /// 租户ID
    /// </summary>
    public virtual Guid? TenantId { get; set; }

    /// <summary>
    /// 按钮名称。唯一
    /// </summary>
    public virtual string Name { get; set; }

    /// <summary>
    /// 别名
    /// </summary>
    public virtual string Alias { get; set; }

    /// <summary>
    /// 显示名称
    /// </summary>
    public virtual string DisplayName { get; set; }

    /// <summary>
    /// 代码
    /// </summary>
    public virtual string Code { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public virtual string Description { get; set; }

    /// <summary>
    /// 推介类型
    /// </summary>
    public virtual ReferralType ReferralType { get; set; }

    /// <summary>
    /// 是否有效。无效时不在前端显示，不可选择。
    /// </summary>
    public virtual bool IsActive { get; set; }

    /// <summary>
    /// 显示顺序。数值小排在前
    /// </summary>
    public virtual int DisplayOrder { get; set; }

    /// <summary>
    /// Creates an empty category with no checks.
    /// </summary>
    public ReferralCategory()
    {

    }

    public ReferralCategory(Guid id, string name, string alias, string displayName, string code, string description, ReferralType referralType, bool isActive, int displayOrder)
    {
        Id = id;
        // Only name is required; a null alias, display name, code or description passes its length
        // check.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128);
        Check.Length(alias, nameof(alias), 128);
        Check.Length(displayName, nameof(displayName), 128);
        // A 33-character code throws here, before any property is assigned.
        Check.Length(code, nameof(code), 32);
        Check.Length(description, nameof(description), 256);
        Name = name;
        Alias = alias;
        DisplayName = displayName;
        Code = code;
        Description = description;
        ReferralType = referralType;
        IsActive = isActive;
        // DisplayOrder accepts any int, including negatives.
        DisplayOrder = displayOrder;
    }
}
