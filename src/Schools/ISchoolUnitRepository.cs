/*
 * Query contract for school units on top of the ABP generic repository for SchoolUnit keyed by
 * Guid. A paged list and a count share filters on name, full name, description and a display-order
 * range.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Schools;

public interface ISchoolUnitRepository : IRepository<SchoolUnit, Guid>
{
    Task<List<SchoolUnit>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? fullName = null,
        string? description = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Has no sorting or paging, so it can give the total behind one page of GetListAsync.
    /// </summary>
    Task<long> GetCountAsync(string? filterText = null,
        string? name = null,
        string? fullName = null,
        string? description = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        CancellationToken cancellationToken = default);
}
