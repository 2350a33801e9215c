/*
 * Distributed event payload, named by EventName, that identifies a tenant's staff member, an
 * annual date range and a StaffAnnualCost row.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Staffs;

[EventName("School.Staffs.PayCost.Changed")]
public class StaffPayCostChangedEto
{
    public Guid? TenantId { get; set; }
    public Guid StaffId { get; set; }
    public DateTime AnnualStartDate { get; set; }
    public DateTime AnnualEndDate { get; set; }
    public Guid StaffAnnualCostId { get; set; }
}
