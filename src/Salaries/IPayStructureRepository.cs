/*
 * Query contract for pay structures on top of the ABP generic repository for PayStructure keyed by
 * Guid. It offers a paged plain list and a count over the same filters. These filters are name,
 * display name, alias, description and a display-order range.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayStructureRepository : IRepository<PayStructure, Guid>
{
    /// <summary>
    /// Sorting and paging default to int.MaxValue results from offset 0. There is no
    /// navigation-property variant.
    /// </summary>
    Task<List<PayStructure>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        string? alias = null,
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
        string? alias = null,
        string? description = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        CancellationToken cancellationToken = default);
}
