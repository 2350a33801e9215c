/*
 * Declares list and count queries for Grade entities on top of the generic Guid-keyed repository,
 * with no navigation-property variants.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Grades;

public interface IGradeRepository : IRepository<Grade, Guid>
{
    /// <summary>
    /// Begin and end times each have their own Min and Max bound, and any of the four may be null.
    /// </summary>
    Task<List<Grade>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? code = null,
        string? description = null,
        DateTime? beginTimeMin = null,
        DateTime? beginTimeMax = null,
        DateTime? endTimeMin = null,
        DateTime? endTimeMax = null,
        string? displayName = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes exactly the list's filters without sorting or paging, so it can be called with the
    /// same filter arguments to size a paged list.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? code = null,
        string? description = null,
        DateTime? beginTimeMin = null,
        DateTime? beginTimeMax = null,
        DateTime? endTimeMin = null,
        DateTime? endTimeMax = null,
        string? displayName = null,
        CancellationToken cancellationToken = default);
}
