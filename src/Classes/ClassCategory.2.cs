using System;
using Volo.Abp.Domain.Entities.Auditing;

namespace Zaltavan.School.Classes;

/// <summary>
/// Class grouping; DisplayOrder sets the listing order and every text field may be null.
/// </summary>
public class ClassCategory : FullAuditedAggregateRoot<Guid>
{
    public string? Name { get; set; }
    public string? DisplayName { get; set; }
    public string? Description { get; set; }
    public int DisplayOrder { get; set; }
}
