/*
 * A tenant-scoped, audited aggregate root that records a salary for a staff member under a pay
 * structure: pre-tax amount, tax and other deductions, amount actually paid, attendance figures
 * and planned cost, together with its pay items. SalaryAmountChangedUpdater groups salaries by
 * StaffId, PayStructureId and SalaryDate together.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Salaries;

public class Salary : AuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string DisplayName { get; set; }
    public virtual DateTime Date { get; set; }
    public virtual string Description { get; set; }
    public virtual decimal SalaryBeforeTax { get; set; }
    public virtual decimal? IndividualIncomeTax { get; set; }
    public virtual decimal? OtherDeducted { get; set; }
    public virtual decimal ActualPaid { get; set; }
    public virtual Guid? PaymentMethodId { get; set; }
    public virtual decimal? AttendanceDueDays { get; set; }
    public virtual decimal? AttendanceDays { get; set; }
    public virtual decimal? PositionAttendanceDueDays { get; set; }
    public virtual decimal? PositionAttendanceDays { get; set; }
    public virtual string SerialNumber { get; set; }
    /// <summary>
    /// SalaryAmountChangedUpdater compares this for exact equality, time of day included, when it
    /// groups the salaries of one staff member and structure.
    /// </summary>
    public virtual DateTime SalaryDate { get; set; }
    public virtual string Comment { get; set; }
    public virtual decimal PlannedCost { get; set; }
    /// <summary>
    /// Neither constructor sets this. A salary with a null StaffId or PayStructureId never matches
    /// SalaryAmountChangedUpdater's query.
    /// </summary>
    public Guid? StaffId { get; set; }
    public Guid? PayStructureId { get; set; }

    /// <summary>
    /// System.Text.Json skips this collection, so a serialized salary omits its items and the
    /// PayItem.Salary back-reference cannot loop.
    /// </summary>
    [JsonIgnore]
    public virtual ICollection<PayItem> PayItems { get; set; }

    /// <summary>
    /// Runs none of the length checks below.
    /// </summary>
    public Salary()
    {

    }

    /// <summary>
    /// Name is required and at most 128 characters. Display name is capped at 128, description at
    /// 256, serial number at 64 and comment at 256, and each throws ArgumentException only when too
    /// long. The nullable amounts and ids default to null.
    /// </summary>
    public Salary(
        Guid id,
        string name,
        string displayName,
        DateTime date,
        string description,
        decimal salaryBeforeTax,
        decimal actualPaid,
        string serialNumber,
        DateTime salaryDate,
        string comment,
        decimal plannedCost,
        decimal? individualIncomeTax = null,
        decimal? otherDeducted = null,
        Guid? paymentMethodId = null,
        decimal? attendanceDueDays = null,
        decimal? attendanceDays = null,
        decimal? positionAttendanceDueDays = null,
        decimal? positionAttendanceDays = null
    )
    {
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(displayName, nameof(displayName), 128, 0);
        Check.Length(description, nameof(description), 256, 0);
        Check.Length(serialNumber, nameof(serialNumber), 64, 0);
        Check.Length(comment, nameof(comment), 256, 0);
        Name = name;
        DisplayName = displayName;
        Date = date;
        Description = description;
        SalaryBeforeTax = salaryBeforeTax;
        ActualPaid = actualPaid;
        SerialNumber = serialNumber;
        SalaryDate = salaryDate;
        Comment = comment;
        PlannedCost = plannedCost;
        IndividualIncomeTax = individualIncomeTax;
        OtherDeducted = otherDeducted;
        PaymentMethodId = paymentMethodId;
        AttendanceDueDays = attendanceDueDays;
        AttendanceDays = attendanceDays;
        PositionAttendanceDueDays = positionAttendanceDueDays;
        PositionAttendanceDays = positionAttendanceDays;
    }

}
