/*
 * Reads pay item rows, either bare or paired with their salary and pay unit rows. Every read
 * starts from GetQueryableAsync and narrows rows with ApplyFilter. The navigation variants then
 * pass that query to GetQueryForNavigationPropertiesAsync for left joins before sorting and
 * paging. Nothing reaches the database until the final FirstOrDefaultAsync, ToListAsync or
 * LongCountAsync, so each public method issues one query.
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

public class EfCorePayItemRepository : EfCoreRepository<SchoolDbContext, PayItem, Guid>, IPayItemRepository
{
    public EfCorePayItemRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<PayItemWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The id filter is applied before the joins, so only the matching row is joined. When no
        // pay item has that id, FirstOrDefaultAsync yields null instead of throwing.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<PayItemWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, decimal? dueMin = null, decimal? dueMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? salaryId = null, Guid? payUnitId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, baseAmountMin, baseAmountMax, factorMin, factorMax, dueMin, dueMax, actualPaidMin, actualPaidMax, displayOrderMin, displayOrderMax, salaryId, payUnitId);
        // After the projection each row is a wrapper, so the default sort and any caller's dynamic
        // sort string must use paths such as PayItem.CreationTime. Id breaks ties so pages stay
        // stable. PageBy skips skipCount rows and takes maxResultCount, and the int.MaxValue
        // default leaves the page unbounded.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "PayItem.CreationTime desc, PayItem.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<PayItem>> GetListAsync(string? filterText = null, string? name = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, decimal? dueMin = null, decimal? dueMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // No salaryId or payUnitId is passed here, so ApplyFilter's null defaults leave those two
        // filters off. The sort names PayItem columns directly because no wrapper is involved.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, baseAmountMin, baseAmountMax, factorMin, factorMax, dueMin, dueMax, actualPaidMin, actualPaidMax, displayOrderMin, displayOrderMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, decimal? dueMin = null, decimal? dueMax = null, decimal? actualPaidMin = null, decimal? actualPaidMax = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? salaryId = null, Guid? payUnitId = null, CancellationToken cancellationToken = default)
    {
        // Takes the same filters as GetListWithNavigationPropertiesAsync but counts before any
        // join. The left joins match on Id and keep unmatched rows, so this is the unpaged size of
        // that list.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, baseAmountMin, baseAmountMax, factorMin, factorMax, dueMin, dueMax, actualPaidMin, actualPaidMax, displayOrderMin, displayOrderMax, salaryId, payUnitId).LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<PayItemWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<PayItem> query)
    {
        // The DbContext from the base class is needed to reach the Salary and PayUnit sets, which
        // is why this method is async while ApplyFilter is not.
        var dbContext = await GetDbContextAsync();
        // Each join, into and DefaultIfEmpty group is a left outer join. A pay item whose SalaryId
        // or PayUnitId is null, or points at a missing row, still appears with that navigation
        // null. The Guid? casts match the parents' Id to the nullable foreign keys.
        return from x in query
               join salary in dbContext.Set<Salary>() on x.SalaryId equals (Guid?)salary.Id into salaries
               from salary in salaries.DefaultIfEmpty()
               join payUnit in dbContext.Set<PayUnit>() on x.PayUnitId equals (Guid?)payUnit.Id into payUnits
               from payUnit in payUnits.DefaultIfEmpty()
               select new PayItemWithNavigationProperties { PayItem = x, Salary = salary, PayUnit = payUnit };
    }

    protected virtual IQueryable<PayItem> ApplyFilter(IQueryable<PayItem> query, string? filterText, string? name, decimal? baseAmountMin, decimal? baseAmountMax, decimal? factorMin, decimal? factorMax, decimal? dueMin, decimal? dueMax, decimal? actualPaidMin, decimal? actualPaidMax, int? displayOrderMin, int? displayOrderMax, Guid? salaryId = null, Guid? payUnitId = null)
    {
        // WhereIf adds a predicate only when its condition holds, so null or blank arguments mean
        // no restriction and present ones combine with AND. Ranges are inclusive: baseAmountMin
        // 100 and baseAmountMax 200 keep 100, 150 and 200. filterText and name both test Name, so
        // giving both requires Name to contain each.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(baseAmountMin.HasValue, e => e.BaseAmount >= baseAmountMin.Value)
            .WhereIf(baseAmountMax.HasValue, e => e.BaseAmount <= baseAmountMax.Value)
            .WhereIf(factorMin.HasValue, e => e.Factor >= factorMin.Value)
            .WhereIf(factorMax.HasValue, e => e.Factor <= factorMax.Value)
            .WhereIf(dueMin.HasValue, e => e.Due >= dueMin.Value)
            .WhereIf(dueMax.HasValue, e => e.Due <= dueMax.Value)
            .WhereIf(actualPaidMin.HasValue, e => e.ActualPaid >= actualPaidMin.Value)
            .WhereIf(actualPaidMax.HasValue, e => e.ActualPaid <= actualPaidMax.Value)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(salaryId.HasValue, e => e.SalaryId == salaryId)
            .WhereIf(payUnitId.HasValue, e => e.PayUnitId == payUnitId);
    }
}
