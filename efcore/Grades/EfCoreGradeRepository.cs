/*
 * Queries Grade records by optional text criteria and begin and end time ranges, returning either
 * a sorted page or a count. Both public methods start from GetQueryableAsync and pass the same
 * arguments through ApplyFilter, so the list and the count use identical criteria.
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

namespace Zaltavan.School.Grades;

public class EfCoreGradeRepository : EfCoreRepository<SchoolDbContext, Grade, Guid>, IGradeRepository
{
    public EfCoreGradeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<Grade>> GetListAsync(string? filterText = null, string? name = null, string? code = null, string? description = null, DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, string? displayName = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Only filters are applied here; the query stays unexecuted until ToListAsync.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, code, description, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax, displayName);
        // Sorting is a dynamic LINQ string over Grade properties, for example "Name asc". A blank
        // value falls back to newest first, with Id as the tiebreaker.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        // PageBy skips, then takes: skipCount 40 with maxResultCount 20 returns rows 41 to 60 of
        // the ordered result.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? code = null, string? description = null, DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, string? displayName = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, code, description, beginTimeMin, beginTimeMax, endTimeMin, endTimeMax, displayName);
        // LongCountAsync returns a long, so totals beyond the int range still fit.
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<Grade> ApplyFilter(IQueryable<Grade> query, string? filterText, string? name, string? code, string? description, DateTime? beginTimeMin, DateTime? beginTimeMax, DateTime? endTimeMin, DateTime? endTimeMax, string? displayName)
    {
        // filterText matches any of Name, Code, Description or DisplayName, and every other
        // argument adds an AND clause when given. The begin and end ranges are separate and
        // inclusive, so beginTimeMin with endTimeMax selects grades that start no earlier and end
        // no later than those bounds.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Code.Contains(filterText) || e.Description.Contains(filterText) || e.DisplayName.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(code), e => e.Code.Contains(code))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(beginTimeMin.HasValue, e => e.BeginTime >= beginTimeMin.Value)
            .WhereIf(beginTimeMax.HasValue, e => e.BeginTime <= beginTimeMax.Value)
            .WhereIf(endTimeMin.HasValue, e => e.EndTime >= endTimeMin.Value)
            .WhereIf(endTimeMax.HasValue, e => e.EndTime <= endTimeMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName));
    }
}
