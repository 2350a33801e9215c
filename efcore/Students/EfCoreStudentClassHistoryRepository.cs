/*
 * Lists and counts StudentClassHistory rows for paged screens through EF Core. GetListAsync and
 * GetCountAsync pass the same optional criteria to ApplyFilter, so a page and its total always
 * agree; only the list then adds ordering and paging. Each criterion narrows the query only when
 * given: a null, empty or whitespace string, or a null value, leaves the query as it was.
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

namespace Zaltavan.School.Students;

public class EfCoreStudentClassHistoryRepository : EfCoreRepository<SchoolDbContext, StudentClassHistory, Guid>, IStudentClassHistoryRepository
{
    public EfCoreStudentClassHistoryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<StudentClassHistory>> GetListAsync(string? filterText = null, Guid? studentId = null, Guid? classId = null, string? reason = null, DateTime? changedTimeMin = null, DateTime? changedTimeMax = null, StudentClassChangeType? changeType = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, reason, changedTimeMin, changedTimeMax, changeType);
        // With no sorting, rows run newest ChangedTime first, then newest CreationTime, then Id,
        // so equal times still keep a fixed order from page to page. A caller's sorting string is
        // parsed by System.Linq.Dynamic.Core and must name StudentClassHistory properties.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ChangedTime desc, CreationTime desc, Id" : sorting);
        // PageBy skips skipCount rows and then takes maxResultCount rows; skipCount 20 with
        // maxResultCount 10 returns rows 21 to 30. With the defaults of 0 and int.MaxValue the
        // whole filtered set comes back.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, Guid? studentId = null, Guid? classId = null, string? reason = null, DateTime? changedTimeMin = null, DateTime? changedTimeMax = null, StudentClassChangeType? changeType = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, reason, changedTimeMin, changedTimeMax, changeType);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<StudentClassHistory> ApplyFilter(IQueryable<StudentClassHistory> query, string? filterText, Guid? studentId, Guid? classId, string? reason, DateTime? changedTimeMin, DateTime? changedTimeMax, StudentClassChangeType? changeType)
    {
        // filterText and reason both search inside Reason, so given both a row must contain each.
        // The ChangedTime bounds are inclusive, and a minimum later than the maximum matches no
        // row.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Reason.Contains(filterText))
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId)
            .WhereIf(classId.HasValue, e => e.ClassId == classId)
            .WhereIf(!string.IsNullOrWhiteSpace(reason), e => e.Reason.Contains(reason))
            .WhereIf(changedTimeMin.HasValue, e => e.ChangedTime >= changedTimeMin.Value)
            .WhereIf(changedTimeMax.HasValue, e => e.ChangedTime <= changedTimeMax.Value)
            .WhereIf(changeType.HasValue, e => e.ChangeType == changeType);
    }
}
