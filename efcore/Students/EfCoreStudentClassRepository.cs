/*
 * Lists and counts StudentClass rows for paged screens through EF Core. Both public methods send
 * the same optional criteria through ApplyFilter, so a list page and its count stay consistent;
 * the list alone adds ordering and paging. A criterion narrows the query only when given: null or
 * whitespace strings and null values are skipped, and every given criterion must hold at once.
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

public class EfCoreStudentClassRepository : EfCoreRepository<SchoolDbContext, StudentClass, Guid>, IStudentClassRepository
{
    public EfCoreStudentClassRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<StudentClass>> GetListAsync(string? filterText = null, Guid? studentId = null, Guid? classId = null, bool? isMajor = null, DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, string? checkInReason = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null, string? checkOutReason = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, isMajor, checkInDateMin, checkInDateMax, checkInReason, checkOutDateMin, checkOutDateMax, checkOutReason, description, isActive, displayOrderMin, displayOrderMax);
        // With no sorting, rows run by DisplayOrder ascending, then newest CreationTime, then Id,
        // so rows sharing a DisplayOrder keep a fixed order across pages. A caller's sorting
        // string is parsed by System.Linq.Dynamic.Core against StudentClass property names.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "DisplayOrder, CreationTime desc, Id" : sorting);
        // PageBy skips skipCount rows and takes maxResultCount; with the defaults the whole
        // filtered set is returned, which can be large.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, Guid? studentId = null, Guid? classId = null, bool? isMajor = null, DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, string? checkInReason = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null, string? checkOutReason = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, studentId, classId, isMajor, checkInDateMin, checkInDateMax, checkInReason, checkOutDateMin, checkOutDateMax, checkOutReason, description, isActive, displayOrderMin, displayOrderMax);
        // The count runs on the filtered query without ordering or paging, so it gives the total
        // number of matches that a pager divides into pages.
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<StudentClass> ApplyFilter(IQueryable<StudentClass> query, string? filterText, Guid? studentId, Guid? classId, bool? isMajor, DateTime? checkInDateMin, DateTime? checkInDateMax, string? checkInReason, DateTime? checkOutDateMin, DateTime? checkOutDateMax, string? checkOutReason, string? description, bool? isActive, int? displayOrderMin, int? displayOrderMax)
    {
        // filterText matches a row when CheckInReason, CheckOutReason or Description contains it;
        // the field-specific text filters then add further conditions that must also hold. isMajor
        // or isActive set to false keeps only false rows, while null ignores the flag. All range
        // bounds are inclusive: displayOrderMin 1 and displayOrderMax 3 keep orders 1, 2 and 3.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.CheckInReason.Contains(filterText) || e.CheckOutReason.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId)
            .WhereIf(classId.HasValue, e => e.ClassId == classId)
            .WhereIf(isMajor.HasValue, e => e.IsMajor == isMajor)
            .WhereIf(checkInDateMin.HasValue, e => e.CheckInDate >= checkInDateMin.Value)
            .WhereIf(checkInDateMax.HasValue, e => e.CheckInDate <= checkInDateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(checkInReason), e => e.CheckInReason.Contains(checkInReason))
            .WhereIf(checkOutDateMin.HasValue, e => e.CheckOutDate >= checkOutDateMin.Value)
            .WhereIf(checkOutDateMax.HasValue, e => e.CheckOutDate <= checkOutDateMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(checkOutReason), e => e.CheckOutReason.Contains(checkOutReason))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(isActive.HasValue, e => e.IsActive == isActive)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
