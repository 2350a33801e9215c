/*
 * Lists and counts Building rows through one shared ApplyFilter, so the same arguments give a page
 * and a total over identical rows. No related data is joined. Each filter is optional and skipped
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

namespace Zaltavan.School.Buildings;

public class EfCoreBuildingRepository : EfCoreRepository<SchoolDbContext, Building, Guid>, IBuildingRepository
{
    public EfCoreBuildingRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<Building>> GetListAsync(string filterText = null, string name = null, string description = null, int? storeyMin = null, int? storeyMax = null, string location = null, BuildingStatus? state = null, BuildingUsageType? usageType = null, Guid? oUId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, storeyMin, storeyMax, location, state, usageType, oUId);
        // With no sorting string, the newest buildings come first and Id breaks ties so paging is
        // repeatable. PageBy then skips skipCount rows and takes maxResultCount, and the
        // int.MaxValue default returns every match.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, int? storeyMin = null, int? storeyMax = null, string location = null, BuildingStatus? state = null, BuildingUsageType? usageType = null, Guid? oUId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, storeyMin, storeyMax, location, state, usageType, oUId);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<Building> ApplyFilter(IQueryable<Building> query, string filterText, string name, string description, int? storeyMin, int? storeyMax, string location, BuildingStatus? state, BuildingUsageType? usageType, Guid? oUId)
    {
        // filterText matches when Name, Description or Location contains it. The Storey bounds are
        // inclusive, so storeyMin 2 and storeyMax 4 keep buildings with 2, 3 or 4 storeys. state,
        // usageType and oUId compare exactly.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.Location.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(storeyMin.HasValue, e => e.Storey >= storeyMin.Value)
            .WhereIf(storeyMax.HasValue, e => e.Storey <= storeyMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(location), e => e.Location.Contains(location))
            .WhereIf(state.HasValue, e => e.State == state)
            .WhereIf(usageType.HasValue, e => e.UsageType == usageType)
            .WhereIf(oUId.HasValue, e => e.OUId == oUId);
    }
}
