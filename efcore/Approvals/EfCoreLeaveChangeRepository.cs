/*
 * Lists and counts LeaveChange rows, either bare or paired with their Leave through a left join on
 * LeaveId. The public methods share ApplyFilter, so the count uses the same conditions as the
 * lists given the same arguments. On the navigation path, filtering runs on LeaveChange columns
 * first, then the join, sorting and paging follow. By default the most recent ChangeTime comes
 * first.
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

namespace Zaltavan.School.Approvals;

public class EfCoreLeaveChangeRepository : EfCoreRepository<SchoolDbContext, LeaveChange, Guid>, ILeaveChangeRepository
{
    public EfCoreLeaveChangeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<LeaveChangeWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The lookup is filtered by Id before the join and yields null when no LeaveChange has
        // that id.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<LeaveChangeWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, LeaveStatus? leaveState = null, LeaveChangeReason? leaveChangeReason = null, DateTime? changeTimeMin = null, DateTime? changeTimeMax = null, Guid? leaveId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, leaveState, leaveChangeReason, changeTimeMin, changeTimeMax, leaveId));
        // The LeaveChange prefix is needed because rows are now
        // LeaveChangeWithNavigationProperties. A caller sorting by the leave would write a path
        // such as "Leave.BeginTime".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "LeaveChange.ChangeTime desc, LeaveChange.Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<LeaveChange>> GetListAsync(string filterText = null, LeaveStatus? leaveState = null, LeaveChangeReason? leaveChangeReason = null, DateTime? changeTimeMin = null, DateTime? changeTimeMax = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // leaveId is passed as null, so this plain list cannot be narrowed to one leave, while
        // GetCountAsync can.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, leaveState, leaveChangeReason, changeTimeMin, changeTimeMax, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ChangeTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, LeaveStatus? leaveState = null, LeaveChangeReason? leaveChangeReason = null, DateTime? changeTimeMin = null, DateTime? changeTimeMax = null, Guid? leaveId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, leaveState, leaveChangeReason, changeTimeMin, changeTimeMax, leaveId);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<LeaveChangeWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<LeaveChange> leaveChanges)
    {
        var dbContext = await GetDbContextAsync();
        // The left join returns a change even when its LeaveId matches no Leave, with Leave left
        // null.
        return from leaveChange in leaveChanges
               join leave in dbContext.Set<Leave>() on leaveChange.LeaveId equals leave.Id into leaves
               from leave in leaves.DefaultIfEmpty()
               select new LeaveChangeWithNavigationProperties { LeaveChange = leaveChange, Leave = leave };
    }

    protected virtual IQueryable<LeaveChange> ApplyFilter(IQueryable<LeaveChange> query, string filterText, LeaveStatus? leaveState, LeaveChangeReason? leaveChangeReason, DateTime? changeTimeMin, DateTime? changeTimeMax, Guid? leaveId)
    {
        // ChangeTime bounds are inclusive on both ends. With changeTimeMin 09:00 and changeTimeMax
        // 17:00, changes at exactly 09:00 or 17:00 are kept. Enum and id filters compare exactly.
        return query
            .WhereIf(leaveState.HasValue, e => e.LeaveState == leaveState)
            .WhereIf(leaveChangeReason.HasValue, e => e.LeaveChangeReason == leaveChangeReason)
            .WhereIf(changeTimeMin.HasValue, e => e.ChangeTime >= changeTimeMin.Value)
            .WhereIf(changeTimeMax.HasValue, e => e.ChangeTime <= changeTimeMax.Value)
            .WhereIf(leaveId.HasValue, e => e.LeaveId == leaveId);
    }
}
