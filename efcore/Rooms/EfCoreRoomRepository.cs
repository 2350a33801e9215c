/*
 * Reads rooms, either alone or each paired with its building. ApplyFilter narrows the room table
 * first. GetListWithNavigationPropertiesAsync then left-joins the building, sorts by a dynamic
 * string and pages, while GetListAsync and GetCountAsync work on the room table alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Buildings;
using Zaltavan.School.EntityFrameworkCore;

namespace Zaltavan.School.Rooms;

public class EfCoreRoomRepository : EfCoreRepository<SchoolDbContext, Room, Guid>, IRoomRepository
{
    public EfCoreRoomRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Returns the room with the given id and its building, or null when no room has that id.
    /// </summary>
    public virtual async Task<RoomWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<RoomWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? description = null, int? floorMin = null, int? floorMax = null, int? capacityMin = null, int? capacityMax = null, RoomStatus? state = null, RoomUsageType? usageType = null, Guid? oUId = null, Guid? buildingId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filtering runs inside the call that builds the join, so only matching rooms are joined
        // to buildings.
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, name, description, floorMin, floorMax, capacityMin, capacityMax, state, usageType, oUId, buildingId));
        // Sort keys run on the joined shape and need the Room prefix, e.g. "Room.Capacity desc";
        // the Id after CreationTime gives rooms created at the same time a fixed order.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Room.CreationTime desc, Room.Id" : sorting);
        // PageBy skips skipCount rows and then takes maxResultCount, so skipCount 10 with
        // maxResultCount 5 returns the 11th to 15th room.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<Room>> GetListAsync(string? filterText = null, string? name = null, string? description = null, int? floorMin = null, int? floorMax = null, int? capacityMin = null, int? capacityMax = null, RoomStatus? state = null, RoomUsageType? usageType = null, Guid? oUId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The trailing null switches off the building filter, because ApplyFilter has no default
        // for buildingId and this method takes none.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, floorMin, floorMax, capacityMin, capacityMax, state, usageType, oUId, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Counts rooms with the same filters as GetListWithNavigationPropertiesAsync, building id
    /// included, with no join, sort or paging.
    /// </summary>
    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? description = null, int? floorMin = null, int? floorMax = null, int? capacityMin = null, int? capacityMax = null, RoomStatus? state = null, RoomUsageType? usageType = null, Guid? oUId = null, Guid? buildingId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, floorMin, floorMax, capacityMin, capacityMax, state, usageType, oUId, buildingId);
        return await query.LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The group join with DefaultIfEmpty is a left join, so a room whose BuildingId matches no
    /// building is returned with Building null.
    /// </summary>
    protected virtual async Task<IQueryable<RoomWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Room> rooms)
    {
        var dbContext = await GetDbContextAsync();
        return from room in rooms
               join building in dbContext.Set<Building>() on room.BuildingId equals building.Id into buildings
               from building in buildings.DefaultIfEmpty()
               select new RoomWithNavigationProperties { Room = room, Building = building };
    }

    /// <summary>
    /// Each supplied filter adds one condition, and all of them must hold; null values and blank
    /// strings add nothing. Floor and capacity bounds are inclusive, so capacityMin 20 with
    /// capacityMax 40 keeps rooms whose Capacity is 20 through 40. filterText matches when either
    /// Name or Description contains it.
    /// </summary>
    protected virtual IQueryable<Room> ApplyFilter(IQueryable<Room> query, string? filterText, string? name, string? description, int? floorMin, int? floorMax, int? capacityMin, int? capacityMax, RoomStatus? state, RoomUsageType? usageType, Guid? oUId, Guid? buildingId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(floorMin.HasValue, e => e.Floor >= floorMin.Value)
            .WhereIf(floorMax.HasValue, e => e.Floor <= floorMax.Value)
            .WhereIf(capacityMin.HasValue, e => e.Capacity >= capacityMin.Value)
            .WhereIf(capacityMax.HasValue, e => e.Capacity <= capacityMax.Value)
            .WhereIf(state.HasValue, e => e.State == state)
            .WhereIf(usageType.HasValue, e => e.UsageType == usageType)
            .WhereIf(oUId.HasValue, e => e.OUId == oUId)
            .WhereIf(buildingId.HasValue, e => e.BuildingId == buildingId);
    }
}
