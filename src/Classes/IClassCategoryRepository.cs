/*
 * Class category repository contract adding list and count queries filtered by name, display name,
 * description and a display-order range.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Classes;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Classes;

public interface IClassCategoryRepository : IRepository<ClassCategory, Guid>
{
    /// <summary>
    /// displayOrderMin and displayOrderMax are nullable int bounds, and paging defaults to skip 0
    /// and take up to int.MaxValue.
    /// </summary>
    Task<List<ClassCategory>> GetListAsync(
        string filterText = null,
                string name = null,
                string displayName = null,
                string description = null,
                int? displayOrderMin = null,
                int? displayOrderMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as the list, without sorting or paging.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
                string name = null,
                string displayName = null,
                string description = null,
                int? displayOrderMin = null,
                int? displayOrderMax = null,
        CancellationToken cancellationToken = default);
}
