/*
 * Reads, counts and bulk-deletes Age rows. All three public methods build their query through the
 * same ApplyFilter, so one set of arguments selects the same rows whether it is listed, counted or
 * deleted. Each filter argument is optional and is skipped when it is null or whitespace. The
 * filters that are given are combined with AND.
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

namespace Zaltavan.School.Ages;

public class EfCoreAgeRepository : EfCoreRepository<SchoolDbContext, Age, Guid>, IAgeRepository
{
    public EfCoreAgeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task DeleteAllAsync(string filterText = null, string name = null, float? valueMin = null, float? valueMax = null, CancellationToken cancellationToken = default)
    {
        // The matching rows are loaded into memory before DeleteManyAsync receives them, so
        // calling with no arguments reads every Age row and then deletes it.
        var ages = await ApplyFilter(await GetQueryableAsync(), filterText, name, valueMin, valueMax).ToListAsync(cancellationToken);
        await DeleteManyAsync(ages, cancellationToken: cancellationToken);
    }

    public virtual async Task<List<Age>> GetListAsync(string filterText = null, string name = null, float? valueMin = null, float? valueMax = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, valueMin, valueMax);
        // By default rows are sorted by Value ascending, then newest first among equal values,
        // then by Id. The Id tiebreak keeps page boundaries stable. A caller's sorting string is
        // parsed by System.Linq.Dynamic.Core and must name Age properties.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Value, CreationTime desc, Id" : sorting);
        // PageBy skips skipCount rows and takes maxResultCount. The int.MaxValue default therefore
        // returns the whole filtered set.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, float? valueMin = null, float? valueMax = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, valueMin, valueMax).LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<Age> ApplyFilter(IQueryable<Age> query, string filterText, string name, float? valueMin, float? valueMax)
    {
        // filterText and name both test Name with Contains, so when both are given a row must
        // contain each. The Value bounds are inclusive: valueMin 6 and valueMax 12 keep rows whose
        // Value is 6 or 12.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(valueMin.HasValue, e => e.Value >= valueMin.Value)
            .WhereIf(valueMax.HasValue, e => e.Value <= valueMax.Value);
    }
}
