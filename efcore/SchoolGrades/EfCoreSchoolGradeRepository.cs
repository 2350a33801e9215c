/*
 * Lists, counts and bulk-deletes SchoolGrade rows on top of the EF Core repository base. All three
 * operations build their query through the same ApplyFilter, so one set of filter arguments
 * selects the same rows whether they are listed, counted or deleted. Listing adds sorting and
 * paging on top of that shared filter.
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

namespace Zaltavan.School.SchoolGrades;

public class EfCoreSchoolGradeRepository : EfCoreRepository<SchoolDbContext, SchoolGrade, Guid>, ISchoolGradeRepository
{
    public EfCoreSchoolGradeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Loads every matching grade into memory, then passes the list to DeleteManyAsync; with all
    /// filters null or blank, no condition is added and every row the queryable returns is deleted.
    /// </summary>
    public virtual async Task DeleteAllAsync(string? filterText = null, string? name = null, string? description = null, string? stage = null, string? group = null, int? processSequenceMin = null, int? processSequenceMax = null, CancellationToken cancellationToken = default)
    {
        var schoolGrades = await ApplyFilter(await GetQueryableAsync(), filterText, name, description, stage, group, processSequenceMin, processSequenceMax).ToListAsync(cancellationToken);
        await DeleteManyAsync(schoolGrades, cancellationToken: cancellationToken);
    }

    public virtual async Task<List<SchoolGrade>> GetListAsync(string? filterText = null, string? name = null, string? description = null, string? stage = null, string? group = null, int? processSequenceMin = null, int? processSequenceMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, stage, group, processSequenceMin, processSequenceMax);
        // Blank sorting falls back to ProcessSequence ascending, then newest CreationTime first,
        // then Id, so rows that tie still keep a fixed order from page to page; a supplied string
        // replaces the whole default and is parsed by System.Linq.Dynamic.Core.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ProcessSequence, CreationTime desc, Id" : sorting);
        // PageBy skips skipCount rows and takes maxResultCount, e.g. skip 20 and max 10 return the
        // 21st to 30th sorted rows.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? description = null, string? stage = null, string? group = null, int? processSequenceMin = null, int? processSequenceMax = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, stage, group, processSequenceMin, processSequenceMax);
        return await query.LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// WhereIf adds each condition only when its argument is set, and the added conditions combine
    /// with AND. filterText matches as a substring of any of the four text fields. Bounds are
    /// inclusive: min 2 and max 4 keep 2, 3 and 4.
    /// </summary>
    protected virtual IQueryable<SchoolGrade> ApplyFilter(IQueryable<SchoolGrade> query, string? filterText, string? name, string? description, string? stage, string? group, int? processSequenceMin, int? processSequenceMax)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.Stage.Contains(filterText) || e.Group.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(!string.IsNullOrWhiteSpace(stage), e => e.Stage.Contains(stage))
            .WhereIf(!string.IsNullOrWhiteSpace(group), e => e.Group.Contains(group))
            .WhereIf(processSequenceMin.HasValue, e => e.ProcessSequence >= processSequenceMin.Value)
            .WhereIf(processSequenceMax.HasValue, e => e.ProcessSequence <= processSequenceMax.Value);
    }
}
