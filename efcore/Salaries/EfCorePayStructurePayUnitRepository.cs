/*
 * Reads the rows that link a pay structure to a pay unit, either bare or joined to both parents.
 * Each read first narrows the base query with ApplyFilter. The navigation reads then pass it to
 * GetQueryForNavigationPropertiesAsync, which adds left joins, and only the final async call runs
 * SQL. All three list and count methods here accept the same filter set, so a count matches the
 * unpaged list for the same arguments.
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

public class EfCorePayStructurePayUnitRepository : EfCoreRepository<SchoolDbContext, PayStructurePayUnit, Guid>, IPayStructurePayUnitRepository
{
    public EfCorePayStructurePayUnitRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<PayStructurePayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The query is narrowed to one id before joining. It returns null when no link row has
        // that id.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<PayStructurePayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, Guid? payStructureId = null, Guid? payUnitId = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, bool? isAutomaticallyCalculateEnabled = null, int? displayOrderMin = null, int? displayOrderMax = null, bool? isDeduction = null, bool? keepDueSameAsActual = null, bool? notIncludedInTotal = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filtering runs on the link table before the joins, so the parent rows never decide which
        // links come back.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, payStructureId, payUnitId, baseAmountMin, baseAmountMax, factorMin, factorMax, isAutomaticallyCalculateEnabled, displayOrderMin, displayOrderMax, isDeduction, keepDueSameAsActual, notIncludedInTotal);
        // The default order is the link row's CreationTime, newest first, then Id to keep pages
        // stable. A caller's sorting string must use paths under PayStructurePayUnit, PayStructure
        // or PayUnit, because the rows are wrappers at this point.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "PayStructurePayUnit.CreationTime desc, PayStructurePayUnit.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<PayStructurePayUnit>> GetListAsync(string? filterText = null, Guid? payStructureId = null, Guid? payUnitId = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, bool? isAutomaticallyCalculateEnabled = null, int? displayOrderMin = null, int? displayOrderMax = null, bool? isDeduction = null, bool? keepDueSameAsActual = null, bool? notIncludedInTotal = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // This read uses the same filters as the navigation read. Its sorting strings name
        // PayStructurePayUnit columns directly, without a prefix.
        return await ApplyFilter(await GetQueryableAsync(), filterText, payStructureId, payUnitId, baseAmountMin, baseAmountMax, factorMin, factorMax, isAutomaticallyCalculateEnabled, displayOrderMin, displayOrderMax, isDeduction, keepDueSameAsActual, notIncludedInTotal)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, Guid? payStructureId = null, Guid? payUnitId = null, decimal? baseAmountMin = null, decimal? baseAmountMax = null, decimal? factorMin = null, decimal? factorMax = null, bool? isAutomaticallyCalculateEnabled = null, int? displayOrderMin = null, int? displayOrderMax = null, bool? isDeduction = null, bool? keepDueSameAsActual = null, bool? notIncludedInTotal = null, CancellationToken cancellationToken = default)
    {
        // Counts the filtered link rows without joining. The left joins keep every link and match
        // parents on Id, so this equals the unpaged row count of
        // GetListWithNavigationPropertiesAsync.
        return await ApplyFilter(await GetQueryableAsync(), filterText, payStructureId, payUnitId, baseAmountMin, baseAmountMax, factorMin, factorMax, isAutomaticallyCalculateEnabled, displayOrderMin, displayOrderMax, isDeduction, keepDueSameAsActual, notIncludedInTotal).LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<PayStructurePayUnitWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<PayStructurePayUnit> query)
    {
        // Awaited to reach the PayStructure and PayUnit sets; ApplyFilter needs no context and
        // stays synchronous.
        var dbContext = await GetDbContextAsync();
        // These are left joins, so a link whose structure or unit row is missing still comes back
        // with that navigation null. The keys have no Guid? cast, which the join syntax accepts
        // only when PayStructureId and PayUnitId have the same type as the parents' Id.
        return from x in query
               join payStructure in dbContext.Set<PayStructure>() on x.PayStructureId equals payStructure.Id into payStructures
               from payStructure in payStructures.DefaultIfEmpty()
               join payUnit in dbContext.Set<PayUnit>() on x.PayUnitId equals payUnit.Id into payUnits
               from payUnit in payUnits.DefaultIfEmpty()
               select new PayStructurePayUnitWithNavigationProperties { PayStructurePayUnit = x, PayStructure = payStructure, PayUnit = payUnit };
    }

    // The row has no text field, so filterText narrows nothing.
    protected virtual IQueryable<PayStructurePayUnit> ApplyFilter(IQueryable<PayStructurePayUnit> query, string? filterText, Guid? payStructureId, Guid? payUnitId, decimal? baseAmountMin, decimal? baseAmountMax, decimal? factorMin, decimal? factorMax, bool? isAutomaticallyCalculateEnabled, int? displayOrderMin, int? displayOrderMax, bool? isDeduction, bool? keepDueSameAsActual, bool? notIncludedInTotal)
    {
        // Each WhereIf adds its predicate only when the argument is present, and the present ones
        // combine with AND. The three-state bool filters work like this: isDeduction null keeps
        // every row, true keeps rows whose IsDeduction is true, and false keeps the rest.
        // DisplayOrder bounds are inclusive, so min 2 and max 2 keep only order 2.
        return query
            .WhereIf(payStructureId.HasValue, e => e.PayStructureId == payStructureId)
            .WhereIf(payUnitId.HasValue, e => e.PayUnitId == payUnitId)
            .WhereIf(baseAmountMin.HasValue, e => e.BaseAmount >= baseAmountMin.Value)
            .WhereIf(baseAmountMax.HasValue, e => e.BaseAmount <= baseAmountMax.Value)
            .WhereIf(factorMin.HasValue, e => e.Factor >= factorMin.Value)
            .WhereIf(factorMax.HasValue, e => e.Factor <= factorMax.Value)
            .WhereIf(isAutomaticallyCalculateEnabled.HasValue, e => e.IsAutomaticallyCalculateEnabled == isAutomaticallyCalculateEnabled)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(isDeduction.HasValue, e => e.IsDeduction == isDeduction)
            .WhereIf(keepDueSameAsActual.HasValue, e => e.KeepDueSameAsActual == keepDueSameAsActual)
            .WhereIf(notIncludedInTotal.HasValue, e => e.NotIncludedInTotal == notIncludedInTotal);
    }
}
