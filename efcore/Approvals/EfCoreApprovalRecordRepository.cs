/*
 * Lists and counts ApprovalRecord rows, either as bare entities or paired with an Approval and an
 * Approver through left joins. Every public method first narrows the record table with
 * ApplyFilter. The navigation methods then wrap that query in
 * GetQueryForNavigationPropertiesAsync, so filtering runs on record columns before the joins,
 * while sorting and paging run on the joined rows. GetCountAsync accepts the same filters as
 * GetListWithNavigationPropertiesAsync, so a caller can show the total beside one page.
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

public class EfCoreApprovalRecordRepository : EfCoreRepository<SchoolDbContext, ApprovalRecord, Guid>, IApprovalRecordRepository
{
    public EfCoreApprovalRecordRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<ApprovalRecordWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The Id filter is applied before the joins, so only one record is joined.
        // FirstOrDefaultAsync yields null when no record has that id.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<ApprovalRecordWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string record = null, string comment = null, Guid? approvalId = null, Guid? approverId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, record, comment, approvalId, approverId));
        // Once rows are ApprovalRecordWithNavigationProperties, sort paths need a member prefix
        // such as ApprovalRecord. A caller's sorting string must use the same form, for example
        // "ApprovalRecord.Comment". The trailing Id keeps pages stable when creation times tie.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ApprovalRecord.CreationTime desc, ApprovalRecord.Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<ApprovalRecord>> GetListAsync(string filterText = null, string record = null, string comment = null, Guid? approvalId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // approverId is fixed to null here, so this list cannot narrow by approver. It also
        // returns records without any joined data.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, record, comment, approvalId, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string record = null, string comment = null, Guid? approvalId = null, Guid? approverId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, record, comment, approvalId, approverId);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<ApprovalRecordWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<ApprovalRecord> approvalRecords)
    {
        // The joins read other entity sets, which come from the context rather than from the
        // record queryable.
        var dbContext = await GetDbContextAsync();
        // Each join ... into ... DefaultIfEmpty pair forms a left outer join. A record whose
        // ApprovalId or ApproverId matches nothing is still returned, with Approval or Approver
        // set to null.
        return from approvalRecord in approvalRecords
               join approval in dbContext.Set<Approver>() on approvalRecord.ApprovalId equals approval.Id into approvals
               from approval in approvals.DefaultIfEmpty()
               join approver in dbContext.Set<Approver>() on approvalRecord.ApproverId equals approver.Id into approvers
               from approver in approvers.DefaultIfEmpty()
               select new ApprovalRecordWithNavigationProperties { ApprovalRecord = approvalRecord, Approval = approval, Approver = approver };
    }

    protected virtual IQueryable<ApprovalRecord> ApplyFilter(IQueryable<ApprovalRecord> query, string filterText, string record, string comment, Guid? approvalId, Guid? approverId)
    {
        // filterText matches when either Record or Comment contains it. The field filters are
        // ANDed on top, so filterText "late" with comment "ok" keeps only rows that satisfy both.
        // Both id filters compare exactly.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Record.Contains(filterText) || e.Comment.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(record), e => e.Record.Contains(record))
            .WhereIf(!string.IsNullOrWhiteSpace(comment), e => e.Comment.Contains(comment))
            .WhereIf(approvalId.HasValue, e => e.ApprovalId == approvalId)
            .WhereIf(approverId.HasValue, e => e.ApproverId == approverId);
    }
}
