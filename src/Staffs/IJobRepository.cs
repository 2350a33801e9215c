/*
 * Declares queries over Job entities: a filtered, sorted and paged list, and a count that takes
 * the same filters. A caller can page through results and report the total using one set of
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

public interface IJobRepository : IRepository<Job, Guid>
{
    Task<List<Job>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        string? description = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Takes the list's filters but no sorting or paging arguments.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? displayName = null,
        string? description = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        CancellationToken cancellationToken = default
    );
}
