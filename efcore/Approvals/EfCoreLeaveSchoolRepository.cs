/*
 * Lists and counts LeaveSchool rows, either bare or paired with their Student through a left join
 * on StudentId. ApplyFilter is shared by both lists and the count, so a page and its total come
 * from the same predicate. On the navigation path, filtering runs on LeaveSchool columns before
 * the join, and sorting and paging run on the joined rows. Each filter is optional and skipped
 * when null or whitespace, and the filters that are given are ANDed.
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
using Zaltavan.School.Students;

namespace Zaltavan.School.Approvals;

public class EfCoreLeaveSchoolRepository : EfCoreRepository<SchoolDbContext, LeaveSchool, Guid>, ILeaveSchoolRepository
{
    public EfCoreLeaveSchoolRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<LeaveSchoolWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The Id filter runs before the join, and the result is null when the id is absent.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<LeaveSchoolWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string number = null, LeaveSchoolType? leaveSchoolType = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, ApprovalStatus? approvalState = null, string reason = null, string remark = null, string checkCode = null, Guid? studentId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, number, leaveSchoolType, checkoutTimeMin, checkoutTimeMax, approvalState, reason, remark, checkCode, studentId));
        // The LeaveSchool prefix is needed because rows wrap the entity together with Student. A
        // custom sort such as "LeaveSchool.CheckoutTime desc" must use the same form. The trailing
        // Id keeps pages stable when creation times tie.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "LeaveSchool.CreationTime desc, LeaveSchool.Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<LeaveSchool>> GetListAsync(string filterText = null, string number = null, LeaveSchoolType? leaveSchoolType = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, ApprovalStatus? approvalState = null, string reason = null, string remark = null, string checkCode = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // studentId is passed as null, so this list cannot narrow by student, while GetCountAsync
        // can.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, number, leaveSchoolType, checkoutTimeMin, checkoutTimeMax, approvalState, reason, remark, checkCode, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string number = null, LeaveSchoolType? leaveSchoolType = null, DateTime? checkoutTimeMin = null, DateTime? checkoutTimeMax = null, ApprovalStatus? approvalState = null, string reason = null, string remark = null, string checkCode = null, Guid? studentId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, number, leaveSchoolType, checkoutTimeMin, checkoutTimeMax, approvalState, reason, remark, checkCode, studentId);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<LeaveSchoolWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<LeaveSchool> leaveSchools)
    {
        var dbContext = await GetDbContextAsync();
        // The left join returns a record even when StudentId matches no Student, with Student left
        // null.
        return from leaveSchool in leaveSchools
               join student in dbContext.Set<Student>() on leaveSchool.StudentId equals student.Id into students
               from student in students.DefaultIfEmpty()
               select new LeaveSchoolWithNavigationProperties { LeaveSchool = leaveSchool, Student = student };
    }

    protected virtual IQueryable<LeaveSchool> ApplyFilter(IQueryable<LeaveSchool> query, string filterText, string number, LeaveSchoolType? leaveSchoolType, DateTime? checkoutTimeMin, DateTime? checkoutTimeMax, ApprovalStatus? approvalState, string reason, string remark, string checkCode, Guid? studentId)
    {
        // filterText matches if any of Number, Reason, Remark or CheckCode contains it, so "A1"
        // finds a row whose CheckCode holds "A1" even when its Number does not. The CheckoutTime
        // bounds are inclusive, and the remaining filters are ANDed on top.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Number.Contains(filterText) || e.Reason.Contains(filterText) || e.Remark.Contains(filterText) || e.CheckCode.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(number), e => e.Number.Contains(number))
            .WhereIf(leaveSchoolType.HasValue, e => e.LeaveSchoolType == leaveSchoolType)
            .WhereIf(checkoutTimeMin.HasValue, e => e.CheckoutTime >= checkoutTimeMin.Value)
            .WhereIf(checkoutTimeMax.HasValue, e => e.CheckoutTime <= checkoutTimeMax.Value)
            .WhereIf(approvalState.HasValue, e => e.ApprovalState == approvalState)
            .WhereIf(!string.IsNullOrWhiteSpace(reason), e => e.Reason.Contains(reason))
            .WhereIf(!string.IsNullOrWhiteSpace(remark), e => e.Remark.Contains(remark))
            .WhereIf(!string.IsNullOrWhiteSpace(checkCode), e => e.CheckCode.Contains(checkCode))
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId);
    }
}
