/*
 * Reads pay units, either bare or paired with their category, through one shared ApplyFilter. The
 * navigation reads filter the PayUnit query first, then left join categories in
 * GetQueryForNavigationPropertiesAsync, so a unit without a category still appears. GetListAsync
 * takes no category id, so only the navigation list and the count can filter by category.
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

public class EfCorePayUnitRepository : EfCoreRepository<SchoolDbContext, PayUnit, Guid>, IPayUnitRepository
{
    public EfCorePayUnitRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<PayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // When no unit has the id, FirstOrDefaultAsync yields null.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<PayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? alias = null, string? displayName = null, PayUnitType? payUnitType = null, Guid? payUnitCategoryId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, alias, displayName, payUnitType, payUnitCategoryId);
        // Sort paths go through the wrapper, such as PayUnit.Name or PayUnitCategory.Name, because
        // the projection has already happened. The default is PayUnit.CreationTime, newest first,
        // then PayUnit.Id.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "PayUnit.CreationTime desc, PayUnit.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<PayUnit>> GetListAsync(string? filterText = null, string? name = null, string? alias = null, string? displayName = null, PayUnitType? payUnitType = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // payUnitCategoryId is not passed here, so ApplyFilter's null default leaves the category
        // filter off.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, alias, displayName, payUnitType)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? alias = null, string? displayName = null, PayUnitType? payUnitType = null, Guid? payUnitCategoryId = null, CancellationToken cancellationToken = default)
    {
        // Counts the filtered units without the join. The left join on the category Id neither
        // drops nor repeats units, so this matches the unpaged navigation list.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, alias, displayName, payUnitType, payUnitCategoryId).LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<PayUnitWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<PayUnit> query)
    {
        var dbContext = await GetDbContextAsync();
        // DefaultIfEmpty makes this a left join, leaving PayUnitCategory null when
        // PayUnitCategoryId is null or matches no category. The Guid? cast lets the category Id be
        // compared with the nullable foreign key.
        return from x in query
               join category in dbContext.Set<PayUnitCategory>() on x.PayUnitCategoryId equals (Guid?)category.Id into categories
               from category in categories.DefaultIfEmpty()
               select new PayUnitWithNavigationProperties { PayUnit = x, PayUnitCategory = category };
    }

    protected virtual IQueryable<PayUnit> ApplyFilter(IQueryable<PayUnit> query, string? filterText, string? name, string? alias, string? displayName, PayUnitType? payUnitType, Guid? payUnitCategoryId = null)
    {
        // filterText keeps a row when any of Name, Alias or DisplayName contains it. PayUnitType
        // and PayUnitCategoryId are exact matches, applied only when given and combined with the
        // rest by AND.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Alias.Contains(filterText) || e.DisplayName.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(alias), e => e.Alias.Contains(alias))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(payUnitType.HasValue, e => e.PayUnitType == payUnitType)
            .WhereIf(payUnitCategoryId.HasValue, e => e.PayUnitCategoryId == payUnitCategoryId);
    }
}
