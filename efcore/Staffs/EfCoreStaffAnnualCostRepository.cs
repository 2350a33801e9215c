/*
 * Queries StaffAnnualCost rows either on their own or paired with their Staff row. Every path
 * first narrows the StaffAnnualCost set through ApplyFilter. The paired paths then pass that query
 * to GetQueryForNavigationPropertiesAsync, which left-joins Staff, so sorting and paging run on
 * the joined projection. Counting uses the same filter without the join.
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

namespace Zaltavan.School.Staffs;

public class EfCoreStaffAnnualCostRepository : EfCoreRepository<SchoolDbContext, StaffAnnualCost, Guid>, IStaffAnnualCostRepository
{
    public EfCoreStaffAnnualCostRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Filters by Id before joining, so at most the one cost row is projected; FirstOrDefaultAsync
    /// yields null when no row has that id.
    /// </summary>
    public virtual async Task<StaffAnnualCostWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<StaffAnnualCostWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, Guid? fiscalYearId = null, string? fiscalYearName = null, string? fiscalYearCode = null, decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null, decimal? currentCostMin = null, decimal? currentCostMax = null, int? calendarYearMin = null, int? calendarYearMax = null, DateTime? startDateMin = null, DateTime? startDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, Guid? staffId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filtering happens on the base entity before the join, so every filter names
        // StaffAnnualCost fields and staffId compares the foreign key, not the joined Staff row.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, fiscalYearId, fiscalYearName, fiscalYearCode, estimatedCostMin, estimatedCostMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, calendarYearMin, calendarYearMax, startDateMin, startDateMax, endDateMin, endDateMax, staffId);
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "StaffAnnualCost.CreationTime desc, StaffAnnualCost.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<StaffAnnualCost>> GetListAsync(string? filterText = null, Guid? fiscalYearId = null, string? fiscalYearName = null, string? fiscalYearCode = null, decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null, decimal? currentCostMin = null, decimal? currentCostMax = null, int? calendarYearMin = null, int? calendarYearMax = null, DateTime? startDateMin = null, DateTime? startDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The plain list omits staffId, and ApplyFilter's staffId defaults to null, so this path
        // adds no staff condition; its default sort names fields directly because it orders
        // StaffAnnualCost itself.
        return await ApplyFilter(await GetQueryableAsync(), filterText, fiscalYearId, fiscalYearName, fiscalYearCode, estimatedCostMin, estimatedCostMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, calendarYearMin, calendarYearMax, startDateMin, startDateMax, endDateMin, endDateMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, Guid? fiscalYearId = null, string? fiscalYearName = null, string? fiscalYearCode = null, decimal? estimatedCostMin = null, decimal? estimatedCostMax = null, decimal? actualCostMin = null, decimal? actualCostMax = null, decimal? currentCostMin = null, decimal? currentCostMax = null, int? calendarYearMin = null, int? calendarYearMax = null, DateTime? startDateMin = null, DateTime? startDateMax = null, DateTime? endDateMin = null, DateTime? endDateMax = null, Guid? staffId = null, CancellationToken cancellationToken = default)
    {
        // Counts the filtered rows without the Staff join; the join is a left join that adds no
        // rows, so this total matches the unpaged navigation list for the same arguments.
        return await ApplyFilter(await GetQueryableAsync(), filterText, fiscalYearId, fiscalYearName, fiscalYearCode, estimatedCostMin, estimatedCostMax, actualCostMin, actualCostMax, currentCostMin, currentCostMax, calendarYearMin, calendarYearMax, startDateMin, startDateMax, endDateMin, endDateMax, staffId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The group join followed by DefaultIfEmpty is a left outer join: a cost row whose StaffId
    /// matches no Staff row is still returned, with Staff null. The db context is fetched here so
    /// that the Staff set belongs to the same context as the incoming query.
    /// </summary>
    protected virtual async Task<IQueryable<StaffAnnualCostWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<StaffAnnualCost> query)
    {
        var dbContext = await GetDbContextAsync();
        return from x in query
               join staff in dbContext.Set<Staff>() on x.StaffId equals staff.Id into staffs
               from staff in staffs.DefaultIfEmpty()
               select new StaffAnnualCostWithNavigationProperties { StaffAnnualCost = x, Staff = staff };
    }

    protected virtual IQueryable<StaffAnnualCost> ApplyFilter(IQueryable<StaffAnnualCost> query, string? filterText, Guid? fiscalYearId, string? fiscalYearName, string? fiscalYearCode, decimal? estimatedCostMin, decimal? estimatedCostMax, decimal? actualCostMin, decimal? actualCostMax, decimal? currentCostMin, decimal? currentCostMax, int? calendarYearMin, int? calendarYearMax, DateTime? startDateMin, DateTime? startDateMax, DateTime? endDateMin, DateTime? endDateMax, Guid? staffId = null)
    {
        // All set arguments combine with AND. filterText is an OR substring match over
        // FiscalYearName and FiscalYearCode. fiscalYearId and staffId are exact matches. Every
        // Min/Max pair is inclusive, e.g. calendarYearMin 2020 with calendarYearMax 2021 keeps
        // both years; date bounds compare full DateTime values, so a bare date as the maximum
        // excludes later times that day.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.FiscalYearName.Contains(filterText) || e.FiscalYearCode.Contains(filterText))
            .WhereIf(fiscalYearId.HasValue, e => e.FiscalYearId == fiscalYearId)
            .WhereIf(!string.IsNullOrWhiteSpace(fiscalYearName), e => e.FiscalYearName.Contains(fiscalYearName))
            .WhereIf(!string.IsNullOrWhiteSpace(fiscalYearCode), e => e.FiscalYearCode.Contains(fiscalYearCode))
            .WhereIf(estimatedCostMin.HasValue, e => e.EstimatedCost >= estimatedCostMin.Value)
            .WhereIf(estimatedCostMax.HasValue, e => e.EstimatedCost <= estimatedCostMax.Value)
            .WhereIf(actualCostMin.HasValue, e => e.ActualCost >= actualCostMin.Value)
            .WhereIf(actualCostMax.HasValue, e => e.ActualCost <= actualCostMax.Value)
            .WhereIf(currentCostMin.HasValue, e => e.CurrentCost >= currentCostMin.Value)
            .WhereIf(currentCostMax.HasValue, e => e.CurrentCost <= currentCostMax.Value)
            .WhereIf(calendarYearMin.HasValue, e => e.CalendarYear >= calendarYearMin.Value)
            .WhereIf(calendarYearMax.HasValue, e => e.CalendarYear <= calendarYearMax.Value)
            .WhereIf(startDateMin.HasValue, e => e.StartDate >= startDateMin.Value)
            .WhereIf(startDateMax.HasValue, e => e.StartDate <= startDateMax.Value)
            .WhereIf(endDateMin.HasValue, e => e.EndDate >= endDateMin.Value)
            .WhereIf(endDateMax.HasValue, e => e.EndDate <= endDateMax.Value)
            .WhereIf(staffId.HasValue, e => e.StaffId == staffId);
    }
}
