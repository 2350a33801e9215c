/*
 * Lists and counts Approver rows, either bare or paired with the identity user whose Id equals the
 * row's ApproverId. One ApplyFilter serves the list, navigation list and count, so totals and
 * pages come from the same predicate. The navigation methods filter Approver columns first, then
 * left-join the user table, then sort and page the joined rows. Each filter is optional, and the
 * filters that are given are ANDed together.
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

public class EfCoreApproverRepository : EfCoreRepository<SchoolDbContext, Approver, Guid>, IApproverRepository
{
    public EfCoreApproverRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<ApproverWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Narrowing by Id before the join keeps the lookup to one row. The result is null when the
        // id is absent.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<ApproverWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, ApprovalType? approvalType = null, ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, approvalType, approvalState, approvalComment, approvalRecord, approvalId, approverId));
        // Sort paths carry the Approver prefix because each row wraps the entity as Approver and
        // the user as AppUser. A custom sorting string has to follow that shape, for example
        // "AppUser.UserName" or "Approver.ApprovalType".
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Approver.CreationTime desc, Approver.Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<Approver>> GetListAsync(string filterText = null, ApprovalType? approvalType = null, ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // approverId is passed as null, so this plain list can filter by approval but not by
        // approver.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, approvalType, approvalState, approvalComment, approvalRecord, approvalId, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, ApprovalType? approvalType = null, ApprovalStatus? approvalState = null, string approvalComment = null, string approvalRecord = null, Guid? approvalId = null, Guid? approverId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, approvalType, approvalState, approvalComment, approvalRecord, approvalId, approverId);
        return await query.LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The user table comes from the same DbContext, so the join is translated into the one SQL
    /// query that does the paging.
    /// </summary>
    protected virtual async Task<IQueryable<ApproverWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Approver> approvers)
    {
        var dbContext = await GetDbContextAsync();
        // The left join keeps an Approver whose ApproverId has no matching IdentityUser, with
        // AppUser set to null.
        return from approver in approvers
               join appUser in dbContext.Set<IdentityUser>() on approver.ApproverId equals appUser.Id into appUsers
               from appUser in appUsers.DefaultIfEmpty()
               select new ApproverWithNavigationProperties { Approver = approver, AppUser = appUser };
    }

    protected virtual IQueryable<Approver> ApplyFilter(IQueryable<Approver> query, string filterText, ApprovalType? approvalType, ApprovalStatus? approvalState, string approvalComment, string approvalRecord, Guid? approvalId, Guid? approverId)
    {
        // filterText searches ApprovalComment and ApprovalRecord with OR. The enum filters compare
        // exactly, so approvalState only keeps rows in that one status. Passing both
        // approvalComment and filterText requires both to match.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ApprovalComment.Contains(filterText) || e.ApprovalRecord.Contains(filterText))
            .WhereIf(approvalType.HasValue, e => e.ApprovalType == approvalType)
            .WhereIf(approvalState.HasValue, e => e.ApprovalState == approvalState)
            .WhereIf(!string.IsNullOrWhiteSpace(approvalComment), e => e.ApprovalComment.Contains(approvalComment))
            .WhereIf(!string.IsNullOrWhiteSpace(approvalRecord), e => e.ApprovalRecord.Contains(approvalRecord))
            .WhereIf(approvalId.HasValue, e => e.ApprovalId == approvalId)
            .WhereIf(approverId.HasValue, e => e.ApproverId == approverId);
    }
}
