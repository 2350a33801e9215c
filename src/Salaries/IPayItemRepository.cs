/*
 * Query contract for the pay items of a salary on top of the ABP generic repository for PayItem
 * keyed by Guid. It offers a list with navigation properties, a plain list and a count, which
 * share decimal ranges for base amount, factor, due and actual paid, plus a display-order range
 * and a name filter. Only the navigation list and the count accept salaryId and payUnitId. The
 * paged lists default to int.MaxValue results from offset 0.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayItemRepository : IRepository<PayItem, Guid>
{
    /// <summary>
    /// Loads one pay item by id together with its related entities.
    /// </summary>
    Task<PayItemWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// salaryId and payUnitId narrow the items to one salary or one pay unit; each can be left
    /// null.
    /// </summary>
    Task<List<PayItemWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        decimal? baseAmountMin = null,
        decimal? baseAmountMax = null,
        decimal? factorMin = null,
        decimal? factorMax = null,
        decimal? dueMin = null,
        decimal? dueMax = null,
        decimal? actualPaidMin = null,
        decimal? actualPaidMax = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        Guid? salaryId = null,
        Guid? payUnitId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Has no salaryId or payUnitId parameter, so it cannot limit items to one salary.
    /// </summary>
    Task<List<PayItem>> GetListAsync(
        string? filterText = null,
        string? name = null,
        decimal? baseAmountMin = null,
        decimal? baseAmountMax = null,
        decimal? factorMin = null,
        decimal? factorMax = null,
        decimal? dueMin = null,
        decimal? dueMax = null,
        decimal? actualPaidMin = null,
        decimal? actualPaidMax = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Same filters as GetListWithNavigationPropertiesAsync without sorting or paging, giving the
    /// total for that list.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        decimal? baseAmountMin = null,
        decimal? baseAmountMax = null,
        decimal? factorMin = null,
        decimal? factorMax = null,
        decimal? dueMin = null,
        decimal? dueMax = null,
        decimal? actualPaidMin = null,
        decimal? actualPaidMax = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        Guid? salaryId = null,
        Guid? payUnitId = null,
        CancellationToken cancellationToken = default);
}
