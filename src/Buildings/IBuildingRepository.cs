/*
 * Building repository contract adding list and count queries filtered by name, description, a
 * storey range, location, status, usage type and an oUId value.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Buildings;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Buildings;

public interface IBuildingRepository : IRepository<Building, Guid>
{
    /// <summary>
    /// storeyMin and storeyMax are nullable int bounds, state and usageType take nullable enums,
    /// and paging defaults to skip 0 and take up to int.MaxValue.
    /// </summary>
    Task<List<Building>> GetListAsync(
        string filterText = null,
                string name = null,
                string description = null,
                int? storeyMin = null,
                int? storeyMax = null,
                string location = null,
                BuildingStatus? state = null,
                BuildingUsageType? usageType = null,
                Guid? oUId = null,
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
                string description = null,
                int? storeyMin = null,
                int? storeyMax = null,
                string location = null,
                BuildingStatus? state = null,
                BuildingUsageType? usageType = null,
                Guid? oUId = null,
        CancellationToken cancellationToken = default);
}
