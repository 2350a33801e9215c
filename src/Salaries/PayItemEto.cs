/*
 * Payloads for a pay item's created, updated and removed events on the distributed event bus. Each
 * carries the tenant, item, salary and pay structure ids, and the created and updated ones also
 * carry Due and ActualPaid.
 */
using System;
using Volo.Abp.EventBus;

namespace Zaltavan.School.Salaries;

/// <summary>
/// Handlers subscribe by this name string, not by the class name.
/// </summary>
[EventName("School.Salaries.PayItem.Created")]
public class PayItemCreatedEto
{
    public Guid? TenantId { get; set; }
    public Guid PayItemId { get; set; }
    public decimal Due { get; set; }
    public decimal ActualPaid { get; set; }
    public Guid? SalaryId { get; set; }
    public Guid? PayStructureId { get; set; }
}

[EventName("School.Salaries.PayItem.Updated")]
public class PayItemUpdatedEto
{
    public Guid? TenantId { get; set; }
    public Guid PayItemId { get; set; }
    public decimal Due { get; set; }
    public decimal ActualPaid { get; set; }
    public Guid? SalaryId { get; set; }
    public Guid? PayStructureId { get; set; }
}

[EventName("School.Salaries.PayItem.Removed")]
public class PayItemRemovedEto
{
    public Guid? TenantId { get; set; }
    public Guid PayItemId { get; set; }
    public Guid? SalaryId { get; set; }
    public Guid? PayStructureId { get; set; }
}
