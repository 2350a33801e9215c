/*
 * Audited, multi-tenant entity linking a staff member to a pay structure over a date span. It
 * holds estimated, actual and current cost amounts, a paid flag with an optional paid time, an
 * optional salary date and a LockCurrentCost flag. The module registers it for automatic
 * distributed entity events mapped to StaffPayStructureEto.
 */
using System;
using JetBrains.Annotations;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Staffs;

public class StaffPayStructure : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
        
    public virtual DateTime BeginDate { get; set; }

    public virtual DateTime EndDate { get; set; }

    public virtual decimal EstimatedCost { get; set; }

    public virtual bool IsPaid { get; set; }

    public virtual DateTime? PaidTime { get; set; }

    public virtual DateTime? SalaryDate { get; set; }

    public virtual decimal ActualCost { get; set; }

    public virtual decimal CurrentCost { get; set; }

    public virtual bool LockCurrentCost { get; set; }

    public Guid StaffId { get; set; }

    public Guid PayStructureId { get; set; }
        
    public StaffPayStructure()
    {

    }

    /// <summary>
    /// This constructor calls no base constructor and does no validation. It sets Id directly and
    /// stores every value as given, with paidTime and salaryDate defaulting to null.
    /// </summary>
    public StaffPayStructure(
        Guid id,
        Guid staffId,
        Guid payStructureId,
        DateTime beginDate,
        DateTime endDate,
        decimal estimatedCost,
        bool isPaid,
        decimal actualCost,
        decimal currentCost,
        bool lockCurrentCost,
        DateTime? paidTime = null,
        DateTime? salaryDate = null)
    {
        Id = id;
        BeginDate = beginDate;
        EndDate = endDate;
        EstimatedCost = estimatedCost;
        IsPaid = isPaid;
        ActualCost = actualCost;
        CurrentCost = currentCost;
        LockCurrentCost = lockCurrentCost;
        PaidTime = paidTime;
        SalaryDate = salaryDate;
        StaffId = staffId;
        PayStructureId = payStructureId;
    }
}
