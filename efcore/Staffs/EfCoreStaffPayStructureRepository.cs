/*
 * Queries StaffPayStructure rows on their own or together with their Staff and PayStructure rows.
 * ApplyFilter narrows the base rows first. GetQueryForNavigationPropertiesAsync then left-joins
 * both related tables into a wrapper that the paired paths sort and page. Counting applies the
 * same filter, without the joins, so that it agrees with the unpaged paired list.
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
using Zaltavan.School.Salaries;

namespace Zaltavan.School.Staffs;

public class EfCoreStaffPayStructureRepository : EfCoreRepository<SchoolDbContext, StaffPayStructure, Guid>, IStaffPayStructureRepository
{
    public EfCoreStaffPayStructureRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Narrows to one id before the joins, so at most one wrapper is built; FirstOrDefaultAsync
    /// returns null when no row has that id.
    /// </summary>
    public virtual async Task<StaffPayStructureWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<StaffPayStructureWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, DateTime? beginDateMin = null, DateTime? beginDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, bool? isPaid = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null, decimal? currentCostMin = null, decimal? currentCostMax = null, bool? LockCurrentCost = null, Guid? staffId = null, Guid? payStructureId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The argument called LockCurrentCost is passed into ApplyFilter's lockCurrentCost slot;
        // staffId and payStructureId fill the last two slots and filter by foreign key before any
        // join.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, beginDateMin, beginDateMax, endDateMin, endDateMax, estimatedCostMin, estimatedCostMax, isPaid, paidTimeMin, paidTimeMax, salaryDateMin, salaryDateMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, LockCurrentCost, staffId, payStructureId);
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "StaffPayStructure.CreationTime desc, StaffPayStructure.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<StaffPayStructure>> GetListAsync(string? filterText = null, DateTime? beginDateMin = null, DateTime? beginDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, bool? isPaid = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null, decimal? currentCostMin = null, decimal? currentCostMax = null, bool? lockCurrentCost = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The call stops after lockCurrentCost, so the staffId and payStructureId parameters take
        // their null defaults and add no condition on this path.
        return await ApplyFilter(await GetQueryableAsync(), filterText, beginDateMin, beginDateMax, endDateMin, endDateMax, estimatedCostMin, estimatedCostMax, isPaid, paidTimeMin, paidTimeMax, salaryDateMin, salaryDateMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, lockCurrentCost)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, DateTime? beginDateMin = null, DateTime? beginDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, bool? isPaid = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, DateTime? salaryDateMin = null, DateTime? salaryDateMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null, decimal? currentCostMin = null, decimal? currentCostMax = null, bool? lockCurrentCost = null, Guid? staffId = null, Guid? payStructureId = null, CancellationToken cancellationToken = default)
    {
        // Unlike the plain list, this call passes staffId and payStructureId, so both foreign-key
        // filters take part in the count.
        return await ApplyFilter(await GetQueryableAsync(), filterText, beginDateMin, beginDateMax, endDateMin, endDateMax, estimatedCostMin, estimatedCostMax, isPaid, paidTimeMin, paidTimeMax, salaryDateMin, salaryDateMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, lockCurrentCost, staffId, payStructureId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// Two group joins, each followed by DefaultIfEmpty, form two left outer joins: a row with an
    /// unmatched StaffId or PayStructureId is kept, and the missing side is null. Because the joins
    /// are on primary keys, at most one Staff and one PayStructure match each row, so the joins add
    /// no rows.
    /// </summary>
    protected virtual async Task<IQueryable<StaffPayStructureWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<StaffPayStructure> query)
    {
        var dbContext = await GetDbContextAsync();
        return from x in query
               join staff in dbContext.Set<Staff>() on x.StaffId equals staff.Id into staffs
               from staff in staffs.DefaultIfEmpty()
               join payStructure in dbContext.Set<PayStructure>() on x.PayStructureId equals payStructure.Id into payStructures
               from payStructure in payStructures.DefaultIfEmpty()
               select new StaffPayStructureWithNavigationProperties { StaffPayStructure = x, Staff = staff, PayStructure = payStructure };
    }

    // The row has no text field, so filterText narrows nothing.
    protected virtual IQueryable<StaffPayStructure> ApplyFilter(IQueryable<StaffPayStructure> query, string? filterText, DateTime? beginDateMin, DateTime? beginDateMax, DateTime? endDateMin, DateTime? endDateMax, decimal? estimatedCostMin, decimal? estimatedCostMax, bool? isPaid, DateTime? paidTimeMin, DateTime? paidTimeMax, DateTime? salaryDateMin, DateTime? salaryDateMax, decimal? actualCostMin, decimal? actualCostMax, decimal? currentCostMin, decimal? currentCostMax, bool? lockCurrentCost, Guid? staffId = null, Guid? payStructureId = null)
    {
        // Each set argument adds an AND condition. isPaid, lockCurrentCost and the two ids are
        // exact matches, and every Min/Max pair is inclusive. For example, estimatedCostMin 100
        // with estimatedCostMax 100 keeps only rows costing exactly 100, while swapping the bounds
        // so that min exceeds max leaves no rows.
        return query
            .WhereIf(beginDateMin.HasValue, e => e.BeginDate >= beginDateMin.Value)
            .WhereIf(beginDateMax.HasValue, e => e.BeginDate <= beginDateMax.Value)
            .WhereIf(endDateMin.HasValue, e => e.EndDate >= endDateMin.Value)
            .WhereIf(endDateMax.HasValue, e => e.EndDate <= endDateMax.Value)
            .WhereIf(estimatedCostMin.HasValue, e => e.EstimatedCost >= estimatedCostMin.Value)
            .WhereIf(estimatedCostMax.HasValue, e => e.EstimatedCost <= estimatedCostMax.Value)
            .WhereIf(isPaid.HasValue, e => e.IsPaid == isPaid)
            .WhereIf(paidTimeMin.HasValue, e => e.PaidTime >= paidTimeMin.Value)
            .WhereIf(paidTimeMax.HasValue, e => e.PaidTime <= paidTimeMax.Value)
            .WhereIf(salaryDateMin.HasValue, e => e.SalaryDate >= salaryDateMin.Value)
            .WhereIf(salaryDateMax.HasValue, e => e.SalaryDate <= salaryDateMax.Value)
            .WhereIf(actualCostMin.HasValue, e => e.ActualCost >= actualCostMin.Value)
            .WhereIf(actualCostMax.HasValue, e => e.ActualCost <= actualCostMax.Value)
            .WhereIf(currentCostMin.HasValue, e => e.CurrentCost >= currentCostMin.Value)
            .WhereIf(currentCostMax.HasValue, e => e.CurrentCost <= currentCostMax.Value)
            .WhereIf(lockCurrentCost.HasValue, e => e.LockCurrentCost == lockCurrentCost)
            .WhereIf(staffId.HasValue, e => e.StaffId == staffId)
            .WhereIf(payStructureId.HasValue, e => e.PayStructureId == payStructureId);
    }
}
