/*
 * Lists and counts Leave rows. The navigation variants pair each leave with the identity user
 * whose Id equals ApplicantId and fill in an ActualDuration. Every public method filters through
 * one ApplyFilter with up to fifteen optional conditions, which are ANDed together. The navigation
 * path filters Leave columns in the database, joins, sorts and pages there, and computes
 * ActualDuration in memory on the returned rows. The plain GetListAsync returns entities without
 * joins, so it has no ActualDuration.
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
using Volo.Abp.Identity;
using Zaltavan.School.EntityFrameworkCore;

namespace Zaltavan.School.Approvals;

public class EfCoreLeaveRepository : EfCoreRepository<SchoolDbContext, Leave, Guid>, ILeaveRepository
{
    public EfCoreLeaveRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<LeaveWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The Id filter precedes the join, so at most one leave is joined to its applicant.
        var item = await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
        // The null check is needed because SetActualDuration reads item.Leave and would fail on a
        // missing row.
        return item == null ? null : SetActualDuration(item);
    }

    public virtual async Task<List<LeaveWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null, LeaveType? leaveType = null, DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, DateTime? closedTimeMin = null, DateTime? closedTimeMax = null, double? durationMin = null, double? durationMax = null, string reason = null, LeaveStatus? leaveState = null, ApprovalStatus? approvalState = null, Guid? applicantId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, number, leaveType, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax, closedTimeMin, closedTimeMax, durationMin, durationMax, reason, leaveState, approvalState, applicantId));
        // Sort paths use the Leave prefix because rows are LeaveWithNavigationProperties.
        // ActualDuration is computed after the query runs, so it cannot be used in a sorting
        // string.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Leave.CreationTime desc, Leave.Id" : sorting);
        var items = await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        // SetActualDuration runs only after ToListAsync, so it reads the clock when the rows are
        // returned rather than inside the database. The durations belong to the current page only.
        return items.Select(SetActualDuration).ToList();
    }

    public virtual async Task<List<Leave>> GetListAsync(string filterText = null, string number = null, LeaveType? leaveType = null, DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, DateTime? closedTimeMin = null, DateTime? closedTimeMax = null, double? durationMin = null, double? durationMax = null, string reason = null, LeaveStatus? leaveState = null, ApprovalStatus? approvalState = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // applicantId is passed as null, so this list cannot be narrowed to one applicant.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, number, leaveType, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax, closedTimeMin, closedTimeMax, durationMin, durationMax, reason, leaveState, approvalState, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string number = null, LeaveType? leaveType = null, DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, DateTime? closedTimeMin = null, DateTime? closedTimeMax = null, double? durationMin = null, double? durationMax = null, string reason = null, LeaveStatus? leaveState = null, ApprovalStatus? approvalState = null, Guid? applicantId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, number, leaveType, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax, closedTimeMin, closedTimeMax, durationMin, durationMax, reason, leaveState, approvalState, applicantId);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<LeaveWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Leave> leaves)
    {
        var dbContext = await GetDbContextAsync();
        // The left join keeps a leave whose ApplicantId matches no IdentityUser, with AppUser set
        // to null.
        return from leave in leaves
               join appUser in dbContext.Set<IdentityUser>() on leave.ApplicantId equals appUser.Id into appUsers
               from appUser in appUsers.DefaultIfEmpty()
               select new LeaveWithNavigationProperties { Leave = leave, AppUser = appUser };
    }

    /// <summary>
    /// Hours from the start to the close, or to now while the leave is open; never negative.
    /// </summary>
    protected virtual LeaveWithNavigationProperties SetActualDuration(LeaveWithNavigationProperties item)
    {
        // For a leave with BeginTime 08:00 and ClosedTime 11:30, the difference is 3.5 hours. For
        // an open leave that began 08:00 and is read at 10:15, it is 2.25 hours. A leave whose
        // BeginTime is still in the future gives a negative span, which Math.Max raises to 0. The
        // item is changed in place and also returned, so the method can be passed straight to
        // Select.
        item.ActualDuration = Math.Max(0, ((item.Leave.ClosedTime ?? DateTime.Now) - item.Leave.BeginTime).TotalHours);
        return item;
    }

    protected virtual IQueryable<Leave> ApplyFilter(IQueryable<Leave> query, string filterText, string number, LeaveType? leaveType, DateTime? beginTimeMin, DateTime? beginTimeMax, DateTime? endTimeMin, DateTime? endTimeMax, DateTime? closedTimeMin, DateTime? closedTimeMax, double? durationMin, double? durationMax, string reason, LeaveStatus? leaveState, ApprovalStatus? approvalState, Guid? applicantId)
    {
        // Every range is inclusive. Because a null ClosedTime fails both comparisons, giving
        // closedTimeMin or closedTimeMax also drops leaves that are still open. The duration
        // bounds test the stored Duration column, not the ActualDuration computed after the query.
        // filterText searches Number and Reason with OR.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Number.Contains(filterText) || e.Reason.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(number), e => e.Number.Contains(number))
            .WhereIf(leaveType.HasValue, e => e.LeaveType == leaveType)
            .WhereIf(beginTimeMin.HasValue, e => e.BeginTime >= beginTimeMin.Value)
            .WhereIf(beginTimeMax.HasValue, e => e.BeginTime <= beginTimeMax.Value)
            .WhereIf(endTimeMin.HasValue, e => e.EndTime >= endTimeMin.Value)
            .WhereIf(endTimeMax.HasValue, e => e.EndTime <= endTimeMax.Value)
            .WhereIf(closedTimeMin.HasValue, e => e.ClosedTime >= closedTimeMin.Value)
            .WhereIf(closedTimeMax.HasValue, e => e.ClosedTime <= closedTimeMax.Value)
            .WhereIf(durationMin.HasValue, e => e.Duration >= durationMin.Value)
            .WhereIf(durationMax.HasValue, e => e.Duration <= durationMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(reason), e => e.Reason.Contains(reason))
            .WhereIf(leaveState.HasValue, e => e.LeaveState == leaveState)
            .WhereIf(approvalState.HasValue, e => e.ApprovalState == approvalState)
            .WhereIf(applicantId.HasValue, e => e.ApplicantId == applicantId);
    }
}
