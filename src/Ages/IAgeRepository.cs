/*
 * Age repository contract that adds filtered delete, list and count queries to the generic
 * repository, with every filter optional and null by default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Ages;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Ages;

public interface IAgeRepository : IRepository<Age, Guid>
{
    Task DeleteAllAsync(
        string filterText = null,
                string name = null,
        float? valueMin = null,
        float? valueMax = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// By default the list starts at skip 0 and takes up to int.MaxValue rows, and a null sorting
    /// leaves the order to the implementation.
    /// </summary>
    Task<List<Age>> GetListAsync(
        string filterText = null,
                string name = null,
        float? valueMin = null,
        float? valueMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
                string name = null,
        float? valueMin = null,
        float? valueMax = null,
        CancellationToken cancellationToken = default);
}
