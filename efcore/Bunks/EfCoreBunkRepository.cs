/*
 * Reads bunks from the School database through filtered, sorted and paged queries, and can pair
 * each bunk with the room it points to. Every read starts from the repository's base queryable and
 * passes through ApplyFilter. The navigation variants then pass the result through
 * GetQueryForNavigationPropertiesAsync, which wraps each bunk and its room in one result object.
 * GetCountAsync applies the same filter without the join. Because that join is a left join on the
 * room key, it neither drops nor repeats bunks, so the count matches the number of rows the
 * navigation list returns before paging.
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
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks;

public class EfCoreBunkRepository : EfCoreRepository<SchoolDbContext, Bunk, Guid>, IBunkRepository
{
    public EfCoreBunkRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<BunkWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The Id filter is applied before the join, so the database joins only the one matching
        // bunk. When no bunk has that Id the result is null, and a bunk whose RoomId matches no
        // room still comes back with Room null.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<BunkWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null, string name = null, string description = null, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, BunkStatus? state = null, DateTime? checkinTimeMin = null, DateTime? checkinTimeMax = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, Guid? roomId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, number, name, description, userId, studentId, staffId, state, checkinTimeMin, checkinTimeMax, checkoutTimeMin, checkoutTimeMax, roomId));
        // Sort names resolve against BunkWithNavigationProperties, so a caller's sorting string
        // must prefix entity fields, as in "Bunk.Name desc". A name that doesn't resolve fails
        // when Dynamic LINQ parses it. Id follows Number in the default so rows with equal numbers
        // keep one fixed order across pages.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Bunk.Number, Bunk.Id" : sorting);
        // PageBy skips skipCount rows, then takes maxResultCount. With the defaults of 0 and
        // int.MaxValue every matching row is returned, and skipCount 20 with maxResultCount 10
        // returns rows 21 to 30 of the sorted result.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<Bunk>> GetListAsync(string filterText = null, string number = null, string name = null, string description = null, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, BunkStatus? state = null, DateTime? checkinTimeMin = null, DateTime? checkinTimeMax = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // This list has no room parameter, so null is passed and ApplyFilter leaves the room
        // criterion out.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, number, name, description, userId, studentId, staffId, state, checkinTimeMin, checkinTimeMax, checkoutTimeMin, checkoutTimeMax, null);
        // Sort names here are the bare Bunk fields, without the "Bunk." prefix the navigation list
        // needs.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Number, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string number = null, string name = null, string description = null, Guid? userId = null, Guid? studentId = null, Guid? staffId = null, BunkStatus? state = null, DateTime? checkinTimeMin = null, DateTime? checkinTimeMax = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, Guid? roomId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, number, name, description, userId, studentId, staffId, state, checkinTimeMin, checkinTimeMax, checkoutTimeMin, checkoutTimeMax, roomId);
        return await query.LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The left join keeps bunks whose RoomId has no matching room row and gives them Room null.
    /// Joining on the room primary key means a bunk never yields more than one row.
    /// </summary>
    protected virtual async Task<IQueryable<BunkWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Bunk> bunks)
    {
        var dbContext = await GetDbContextAsync();
        return from bunk in bunks
               join room in dbContext.Set<Room>() on bunk.RoomId equals room.Id into rooms
               from room in rooms.DefaultIfEmpty()
               select new BunkWithNavigationProperties { Bunk = bunk, Room = room };
    }

    /// <summary>
    /// Each WhereIf adds its predicate only when its condition holds. A null argument, or a string
    /// that is empty or only whitespace, therefore drops that criterion, and all supplied criteria
    /// combine with AND. filterText alone matches across three columns with OR. Time ranges include
    /// both ends: checkinTimeMin and checkinTimeMax set to the same instant match only bunks
    /// checked in exactly then, and a min later than the max matches nothing.
    /// </summary>
    protected virtual IQueryable<Bunk> ApplyFilter(IQueryable<Bunk> query, string filterText, string number, string name, string description, Guid? userId, Guid? studentId, Guid? staffId, BunkStatus? state, DateTime? checkinTimeMin, DateTime? checkinTimeMax, DateTime? checkoutTimeMin, DateTime? checkoutTimeMax, Guid? roomId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Number.Contains(filterText) || e.Name.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(number), e => e.Number.Contains(number))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(userId.HasValue, e => e.UserId == userId)
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId)
            .WhereIf(staffId.HasValue, e => e.StaffId == staffId)
            .WhereIf(state.HasValue, e => e.State == state)
            .WhereIf(checkinTimeMin.HasValue, e => e.CheckinTime >= checkinTimeMin.Value)
            .WhereIf(checkinTimeMax.HasValue, e => e.CheckinTime <= checkinTimeMax.Value)
            .WhereIf(checkoutTimeMin.HasValue, e => e.CheckoutTime >= checkoutTimeMin.Value)
            .WhereIf(checkoutTimeMax.HasValue, e => e.CheckoutTime <= checkoutTimeMax.Value)
            .WhereIf(roomId.HasValue, e => e.RoomId == roomId);
    }
}
