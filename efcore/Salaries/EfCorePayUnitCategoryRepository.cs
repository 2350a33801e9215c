/*
 * Reads pay unit categories as bare rows. The list and the count are built from the same
 * ApplyFilter, so totals agree with the unpaged list.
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

namespace Zaltavan.School.Salaries;

public class EfCorePayUnitCategoryRepository : EfCoreRepository<SchoolDbContext, PayUnitCategory, Guid>, IPayUnitCategoryRepository
{
    public EfCorePayUnitCategoryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<PayUnitCategory>> GetListAsync(string? filterText = null, string? name = null, string? displayName = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // PageBy skips skipCount rows, then takes maxResultCount. With the defaults of 0 and
        // int.MaxValue, the whole sorted result comes back; the blank-sorting default is
        // CreationTime, newest first, then Id.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, description, displayOrderMin, displayOrderMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? displayName = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, description, displayOrderMin, displayOrderMax).LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<PayUnitCategory> ApplyFilter(IQueryable<PayUnitCategory> query, string? filterText, string? name, string? displayName, string? description, int? displayOrderMin, int? displayOrderMax)
    {
        // The broad filterText search covers Name, DisplayName and Description, keeping a row if
        // any of them contains it, and whitespace-only text counts as absent. The specific string
        // filters and the inclusive DisplayOrder range then narrow further with AND, so
        // displayOrderMin 5 on its own keeps orders 5 and above.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.DisplayName.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
