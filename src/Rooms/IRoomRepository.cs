/*
 * Query contract for rooms on top of the ABP generic repository for Room keyed by Guid. It offers
 * a room list with navigation properties, a plain room list and a count. All three use optional
 * filters on name, description, floor and capacity ranges, status, usage type and oUId. The lists
 * add sorting and paging, which default to int.MaxValue results starting at offset 0.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Rooms;

public interface IRoomRepository : IRepository<Room, Guid>
{
    Task<RoomWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// buildingId is a filter here and in GetCountAsync but not in GetListAsync.
    /// </summary>
    Task<List<RoomWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        string? description = null,
        int? floorMin = null,
        int? floorMax = null,
        int? capacityMin = null,
        int? capacityMax = null,
        RoomStatus? state = null,
        RoomUsageType? usageType = null,
        Guid? oUId = null,
        Guid? buildingId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns bare Room entities and has no buildingId filter.
    /// </summary>
    Task<List<Room>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? description = null,
        int? floorMin = null,
        int? floorMax = null,
        int? capacityMin = null,
        int? capacityMax = null,
        RoomStatus? state = null,
        RoomUsageType? usageType = null,
        Guid? oUId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as the navigation-property list without sorting or paging, so it can
    /// supply that list's total.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? description = null,
        int? floorMin = null,
        int? floorMax = null,
        int? capacityMin = null,
        int? capacityMax = null,
        RoomStatus? state = null,
        RoomUsageType? usageType = null,
        Guid? oUId = null,
        Guid? buildingId = null,
        CancellationToken cancellationToken = default);
}
