/*
 * Holds one exit pass for a student as an audited, tenant-scoped entity: number, exit type,
 * checkout time, approval state, reason, remark and check code. The full constructor checks the
 * four text fields and copies every argument, while the empty constructor skips all checks.
 * LeaveSchoolManager reads CreationTime, Number and StudentId from these rows.
 */
using System;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 出校领域实体
/// </summary>
public class LeaveSchool : AuditedEntity<Guid>, IMultiTenant
{
    /// <summary>
    /// 租户 Id
    /// </summary>
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// 编号
    /// </summary>
    public virtual string Number { get; set; }
    /// <summary>
    /// 出校类型
    /// </summary>
    public virtual LeaveSchoolType LeaveSchoolType { get; set; }
    /// <summary>
    /// 出校时间
    /// </summary>
    public virtual DateTime CheckoutTime { get; set; }
    /// <summary>
    /// 审批状态
    /// </summary>
    public virtual ApprovalStatus ApprovalState { get; set; }
    /// <summary>
    /// 出校事由
    /// </summary>
    public virtual string Reason { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    public virtual string Remark { get; set; }
    /// <summary>
    /// 核验码
    /// </summary>
    public virtual string CheckCode { get; set; }
    /// <summary>
    /// 学生信息
    /// </summary>
    public Guid StudentId { get; set; }

    /// <summary>
    /// Builds an instance without any length checks.
    /// </summary>
    public LeaveSchool() {}

    public LeaveSchool(
        Guid id,
        [NotNull] string number,
        LeaveSchoolType leaveSchoolType,
        DateTime checkoutTime,
        ApprovalStatus approvalState,
        [NotNull] string reason,
        [NotNull] string remark,
        [NotNull] string checkCode
    )
    {

        Id = id;
        // Limits are 64 characters for number, 256 for reason and remark, and 32 for check code;
        // StudentId and TenantId are not set by this constructor.
        Check.Length(number, nameof(number), 64);
        Check.Length(reason, nameof(reason), 256);
        Check.Length(remark, nameof(remark), 256);
        Check.Length(checkCode, nameof(checkCode), 32);

        Number = number;
        LeaveSchoolType = leaveSchoolType;
        CheckoutTime = checkoutTime;
        ApprovalState = approvalState;
        Reason = reason;
        Remark = remark;
        CheckCode = checkCode;
    }
}
