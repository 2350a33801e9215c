/*
 * Query contract for pay unit categories on top of the ABP generic repository keyed by Guid. A
 * paged list and a count share filters on name, display name, description and a display-order
 * range.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayUnitCategoryRepository : IRepository<PayUnitCategory, Guid>
{
    /// <summary>
    /// With the default maxResultCount of int.MaxValue and skipCount of 0, this returns all
    /// matching categories.
    /// </summary>
    Task<List<PayUnitCategory>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        string? description = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        string? description = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        CancellationToken cancellationToken = default);
}
