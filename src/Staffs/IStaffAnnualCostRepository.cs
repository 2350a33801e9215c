/*
 * Declares queries over StaffAnnualCost records, filtered by fiscal year, cost ranges, calendar
 * year and date ranges. A record can be read alone with its navigation properties, listed with
 * them, listed bare, or counted. The navigation list and the count accept the same filters,
 * including staffId, so they pair for paged display. The bare list has no staffId parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

/// <summary>
/// Inherits ABP's generic Guid-keyed repository, so basic get, insert, update and delete come from
/// the base interface.
/// </summary>
public interface IStaffAnnualCostRepository : IRepository<StaffAnnualCost, Guid>
{
    Task<StaffAnnualCostWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Each Min/Max pair bounds one value, and the fiscal year can be matched by id, name or code.
    /// skipCount defaults to 0 and maxResultCount to int.MaxValue, so a call that omits them sets
    /// no page-size limit through its arguments.
    /// </summary>
    Task<List<StaffAnnualCostWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        Guid? fiscalYearId = null,
        string? fiscalYearName = null,
        string? fiscalYearCode = null,
        decimal? estimatedCostMin = null,
        decimal? estimatedCostMax = null,
        decimal? actualCostMin = null,
        decimal? actualCostMax = null,
        decimal? currentCostMin = null,
        decimal? currentCostMax = null,
        int? calendarYearMin = null,
        int? calendarYearMax = null,
        DateTime? startDateMin = null,
        DateTime? startDateMax = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        Guid? staffId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Returns entities without related data and takes no staffId filter, so its results cannot be
    /// narrowed to one staff member through these arguments.
    /// </summary>
    Task<List<StaffAnnualCost>> GetListAsync(
        string? filterText = null,
        Guid? fiscalYearId = null,
        string? fiscalYearName = null,
        string? fiscalYearCode = null,
        decimal? estimatedCostMin = null,
        decimal? estimatedCostMax = null,
        decimal? actualCostMin = null,
        decimal? actualCostMax = null,
        decimal? currentCostMin = null,
        decimal? currentCostMax = null,
        int? calendarYearMin = null,
        int? calendarYearMax = null,
        DateTime? startDateMin = null,
        DateTime? startDateMax = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? fiscalYearId = null,
        string? fiscalYearName = null,
        string? fiscalYearCode = null,
        decimal? estimatedCostMin = null,
        decimal? estimatedCostMax = null,
        decimal? actualCostMin = null,
        decimal? actualCostMax = null,
        decimal? currentCostMin = null,
        decimal? currentCostMax = null,
        int? calendarYearMin = null,
        int? calendarYearMax = null,
        DateTime? startDateMin = null,
        DateTime? startDateMax = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        Guid? staffId = null,
        CancellationToken cancellationToken = default
    );
}
