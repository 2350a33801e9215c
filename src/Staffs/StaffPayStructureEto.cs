/*
 * Payload of the automatic distributed events for StaffPayStructure, filled through the mapping
 * registered in the module. It repeats the entity's fields except CurrentCost and LockCurrentCost,
 * so event handlers do not receive those two values.
 */
using System;
using Volo.Abp.Domain.Entities.Events.Distributed;

namespace Zaltavan.School.Staffs;

public class StaffPayStructureEto : EntityEto
{
    public Guid Id { get; set; }
    public Guid? TenantId { get; set; }
    public DateTime BeginDate { get; set; }
    public DateTime EndDate { get; set; }
    public decimal EstimatedCost { get; set; }
    public bool IsPaid { get; set; }
    public DateTime? PaidTime { get; set; }
    public DateTime? SalaryDate { get; set; }
    public decimal ActualCost { get; set; }            
    public Guid StaffId { get; set; }
    public Guid PayStructureId { get; set; }
}
