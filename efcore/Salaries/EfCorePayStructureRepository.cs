/*
 * Reads pay structures as bare, filtered, sorted and paged rows, with no navigation join.
 * GetListAsync and GetCountAsync share ApplyFilter, so a count matches the unpaged list for the
 * same arguments.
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

public class EfCorePayStructureRepository : EfCoreRepository<SchoolDbContext, PayStructure, Guid>, IPayStructureRepository
{
    public EfCorePayStructureRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<List<PayStructure>> GetListAsync(string? filterText = null, string? name = null, string? displayName = null, string? alias = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // A blank sorting string falls back to CreationTime, newest first, with Id as a
        // tie-breaker. Any other string is parsed by System.Linq.Dynamic.Core, so it must name
        // PayStructure properties.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, alias, description, displayOrderMin, displayOrderMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? displayName = null, string? alias = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, displayName, alias, description, displayOrderMin, displayOrderMax).LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<PayStructure> ApplyFilter(IQueryable<PayStructure> query, string? filterText, string? name, string? displayName, string? alias, string? description, int? displayOrderMin, int? displayOrderMax)
    {
        // filterText is a broad search: a row is kept when any of Name, DisplayName, Alias or
        // Description contains it. The named string arguments each narrow a single column, and
        // whitespace-only strings count as absent. Everything present is combined with AND, so
        // filterText "net" with alias "a" keeps only rows containing "net" in some column whose
        // Alias also contains "a".
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.DisplayName.Contains(filterText) || e.Alias.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(!string.IsNullOrWhiteSpace(alias), e => e.Alias.Contains(alias))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
