/*
 * Payload of the salary-amount-changed event. SalaryAmountChangedUpdater uses StaffId,
 * PayStructureId and SalaryDate as its match key, stores SalaryPaidTime as the paid time, and only
 * logs ActualPaid.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Salaries;

[EventName("School.Salaries.SalaryAmount.Changed")]
public class SalaryAmountChangedEto
{
    public Guid? TenantId { get; set; }
    public Guid StaffId { get; set; }
    public Guid PayStructureId { get; set; }
    /// <summary>
    /// SalaryAmountChangedUpdater does not read this.
    /// </summary>
    public Guid SalaryId { get; set; }
    public DateTime SalaryDate { get; set; }
    public DateTime SalaryPaidTime { get; set; }

    /// <summary>
    /// 这名职工在某一个工资结构下的总薪酬
    /// </summary>
    public decimal SalaryBeforeTax { get; set; }
    /// <summary>
    /// 这名职工在某一个工资结构的实发工资
    /// </summary>
    public decimal ActualPaid { get; set; }
    /// <summary>
    /// 这名职工在某一个工资结构的当期或过去的工资结构总额
    /// </summary>
    public decimal PlannedCost { get; set; }
}
