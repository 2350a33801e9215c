/*
 * Query contract for pay units on top of the ABP generic repository for PayUnit keyed by Guid. It
 * offers a list with navigation properties, a plain list and a count, filtered by name, alias,
 * display name and PayUnitType. Only the navigation list and the count take payUnitCategoryId.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Salaries;

public interface IPayUnitRepository : IRepository<PayUnit, Guid>
{
    Task<PayUnitWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// payUnitCategoryId limits the result to one category; the lists page with int.MaxValue and 0
    /// as defaults.
    /// </summary>
    Task<List<PayUnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        string? alias = null,
        string? displayName = null,
        PayUnitType? payUnitType = null,
        Guid? payUnitCategoryId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Has no payUnitCategoryId parameter, so it cannot narrow units to one category.
    /// </summary>
    Task<List<PayUnit>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? alias = null,
        string? displayName = null,
        PayUnitType? payUnitType = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Uses the same filters as GetListWithNavigationPropertiesAsync, without sorting or paging,
    /// for that list's total.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? alias = null,
        string? displayName = null,
        PayUnitType? payUnitType = null,
        Guid? payUnitCategoryId = null,
        CancellationToken cancellationToken = default);
}
