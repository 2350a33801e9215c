/*
 * Reads class-staff rows, each tying a class and a staff member together with role flags, through
 * one filter. The navigation variants pair each row with its class and staff records. ApplyFilter
 * narrows the base queryable, and GetQueryForNavigationPropertiesAsync then left-joins Class and
 * Staff on their keys. Each row therefore yields exactly one result even when a referenced record
 * is missing. GetCountAsync uses the same filter without the joins, so it counts the rows the
 * navigation list pages through.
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
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Classes;

public class EfCoreClassStaffRepository : EfCoreRepository<SchoolDbContext, ClassStaff, Guid>, IClassStaffRepository
{
    public EfCoreClassStaffRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<ClassStaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Yields null if no row has this Id. A missing class or staff record leaves that property
        // null rather than dropping the row.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<ClassStaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, Guid? classId = null, Guid? staffId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, isClassAdviser, isHeadTeacher, isAssistantTeacher, description, displayOrderMin, displayOrderMax, subjectId, classId, staffId));
        // Sorting strings are read against ClassStaffWithNavigationProperties, hence the
        // "ClassStaff." prefix in the default. Ties on DisplayOrder fall back to newest
        // CreationTime and then to Id.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ClassStaff.DisplayOrder, ClassStaff.CreationTime desc, ClassStaff.Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<ClassStaff>> GetListAsync(string? filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // This list has no class or staff argument, so both are passed as null and never narrow
        // the result; subjectId still applies.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, isClassAdviser, isHeadTeacher, isAssistantTeacher, description, displayOrderMin, displayOrderMax, subjectId, null, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "DisplayOrder, CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, Guid? classId = null, Guid? staffId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, isClassAdviser, isHeadTeacher, isAssistantTeacher, description, displayOrderMin, displayOrderMax, subjectId, classId, staffId);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<ClassStaffWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<ClassStaff> classStaffs)
    {
        var dbContext = await GetDbContextAsync();
        // Both joins are left joins on primary keys, so neither can multiply rows. A ClassId or
        // StaffId that matches no record yields null for that side.
        return from classStaff in classStaffs
               join @class in dbContext.Set<Class>() on classStaff.ClassId equals @class.Id into classes
               from @class in classes.DefaultIfEmpty()
               join staff in dbContext.Set<Staff>() on classStaff.StaffId equals staff.Id into staffs
               from staff in staffs.DefaultIfEmpty()
               select new ClassStaffWithNavigationProperties { ClassStaff = classStaff, Class = @class, Staff = staff };
    }

    /// <summary>
    /// filterText searches Description only, so with both filterText and description set, a row
    /// must contain both strings. Each flag filters only when it has a value: isHeadTeacher true
    /// keeps head teachers, false keeps the rest, and null ignores the flag. Display-order bounds
    /// are inclusive, and a min above the max returns nothing.
    /// </summary>
    protected virtual IQueryable<ClassStaff> ApplyFilter(IQueryable<ClassStaff> query, string? filterText, bool? isClassAdviser, bool? isHeadTeacher, bool? isAssistantTeacher, string? description, int? displayOrderMin, int? displayOrderMax, Guid? subjectId, Guid? classId, Guid? staffId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Description.Contains(filterText))
            .WhereIf(isClassAdviser.HasValue, e => e.IsClassAdviser == isClassAdviser)
            .WhereIf(isHeadTeacher.HasValue, e => e.IsHeadTeacher == isHeadTeacher)
            .WhereIf(isAssistantTeacher.HasValue, e => e.IsAssistantTeacher == isAssistantTeacher)
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(subjectId.HasValue, e => e.SubjectId == subjectId)
            .WhereIf(classId.HasValue, e => e.ClassId == classId)
            .WhereIf(staffId.HasValue, e => e.StaffId == staffId);
    }
}
