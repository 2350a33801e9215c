/*
 * Lists and counts FollowStatus rows. ApplyFilter supplies the same optional name, pre-selection
 * and display-order criteria to both methods, so a paged list and its total agree.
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

namespace Zaltavan.School.Follows;

public class EfCoreFollowStatusRepository : EfCoreRepository<SchoolDbContext, FollowStatus, Guid>, IFollowStatusRepository
{
    public EfCoreFollowStatusRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// maxResultCount defaults to int.MaxValue, so leaving it out returns every matching row after
    /// skipCount.
    /// </summary>
    public virtual async Task<List<FollowStatus>> GetListAsync(string? filterText = null, string? name = null, bool? isPreSelected = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The default order is newest first, with Id as the tiebreaker. A non-blank sorting string
        // is parsed as a dynamic LINQ ordering over FollowStatus properties.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, isPreSelected, displayOrderMin, displayOrderMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, bool? isPreSelected = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, isPreSelected, displayOrderMin, displayOrderMax).LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<FollowStatus> ApplyFilter(IQueryable<FollowStatus> query, string? filterText, string? name, bool? isPreSelected, int? displayOrderMin, int? displayOrderMax)
    {
        // filterText and name both search Name, so giving both requires each substring to be
        // present. isPreSelected false keeps only unselected rows, while null skips the check.
        // Display-order bounds are inclusive: min 2 and max 4 keep 2, 3 and 4, and a min above the
        // max returns nothing.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(isPreSelected.HasValue, e => e.IsPreSelected == isPreSelected)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
