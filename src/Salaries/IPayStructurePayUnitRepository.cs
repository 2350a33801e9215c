/*
 * Query contract for the link records between pay structures and pay units on top of the ABP
 * generic repository keyed by Guid. All three queries take one identical filter set: the two ids,
 * base amount and factor ranges, a display-order range, and four nullable flags. The flags are
 * automatic calculation, deduction, keeping due equal to actual, and exclusion from the total. The
 * two lists add sorting and paging, defaulting to int.MaxValue results from offset 0.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayStructurePayUnitRepository : IRepository<PayStructurePayUnit, Guid>
{
    /// <summary>
    /// Loads one link record by id along with its related entities.
    /// </summary>
    Task<PayStructurePayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Each bool? filter defaults to null, which lets a caller leave that flag out of the call
    /// rather than forcing true or false.
    /// </summary>
    Task<List<PayStructurePayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        Guid? payStructureId = null,
        Guid? payUnitId = null,
        decimal? baseAmountMin = null,
        decimal? baseAmountMax = null,
        decimal? factorMin = null,
        decimal? factorMax = null,
        bool? isAutomaticallyCalculateEnabled = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        bool? isDeduction = null,
        bool? keepDueSameAsActual = null,
        bool? notIncludedInTotal = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike several sibling repositories, this plain list keeps the payStructureId and payUnitId
    /// filters, so it can list the units of one structure.
    /// </summary>
    Task<List<PayStructurePayUnit>> GetListAsync(
        string? filterText = null,
        Guid? payStructureId = null,
        Guid? payUnitId = null,
        decimal? baseAmountMin = null,
        decimal? baseAmountMax = null,
        decimal? factorMin = null,
        decimal? factorMax = null,
        bool? isAutomaticallyCalculateEnabled = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        bool? isDeduction = null,
        bool? keepDueSameAsActual = null,
        bool? notIncludedInTotal = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Has no sorting or paging, so the count can be paired with either list for totals.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? payStructureId = null,
        Guid? payUnitId = null,
        decimal? baseAmountMin = null,
        decimal? baseAmountMax = null,
        decimal? factorMin = null,
        decimal? factorMax = null,
        bool? isAutomaticallyCalculateEnabled = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        bool? isDeduction = null,
        bool? keepDueSameAsActual = null,
        bool? notIncludedInTotal = null,
        CancellationToken cancellationToken = default);
}
