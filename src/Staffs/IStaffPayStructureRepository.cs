/*
 * Declares queries over StaffPayStructure records, filtered by begin and end dates, cost ranges,
 * payment status and time, salary date, and whether the current cost is locked. The navigation
 * list and the count take the same filters, including staffId and payStructureId. The bare list
 * lacks those two, so its results cannot be limited to one staff member or pay structure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

public interface IStaffPayStructureRepository : IRepository<StaffPayStructure, Guid>
{
    /// <summary>
    /// Reads one record by its Guid id in its with-navigation-properties form.
    /// </summary>
    Task<StaffPayStructureWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// The lock filter is declared as LockCurrentCost here and as lockCurrentCost in the other two
    /// methods, so a named argument must use the spelling of the method being called. isPaid and
    /// the lock flag are nullable, which gives each three states: true, false or not given.
    /// </summary>
    Task<List<StaffPayStructureWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        DateTime? beginDateMin = null,
        DateTime? beginDateMax = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        decimal? estimatedCostMin = null,
        decimal? estimatedCostMax = null,
        bool? isPaid = null,
        DateTime? paidTimeMin = null,
        DateTime? paidTimeMax = null,
        DateTime? salaryDateMin = null,
        DateTime? salaryDateMax = null,
        decimal? actualCostMin = null,
        decimal? actualCostMax = null,
        decimal? currentCostMin = null,
        decimal? currentCostMax = null,
        bool? LockCurrentCost = null,
        Guid? staffId = null,
        Guid? payStructureId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// skipCount defaults to 0 and maxResultCount to int.MaxValue, so a call that omits them sets
    /// no page-size limit through its arguments.
    /// </summary>
    Task<List<StaffPayStructure>> GetListAsync(
        string? filterText = null,
        DateTime? beginDateMin = null,
        DateTime? beginDateMax = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        decimal? estimatedCostMin = null,
        decimal? estimatedCostMax = null,
        bool? isPaid = null,
        DateTime? paidTimeMin = null,
        DateTime? paidTimeMax = null,
        DateTime? salaryDateMin = null,
        DateTime? salaryDateMax = null,
        decimal? actualCostMin = null,
        decimal? actualCostMax = null,
        decimal? currentCostMin = null,
        decimal? currentCostMax = null,
        bool? lockCurrentCost = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    Task<long> GetCountAsync(
        string? filterText = null,
        DateTime? beginDateMin = null,
        DateTime? beginDateMax = null,
        DateTime? endDateMin = null,
        DateTime? endDateMax = null,
        decimal? estimatedCostMin = null,
        decimal? estimatedCostMax = null,
        bool? isPaid = null,
        DateTime? paidTimeMin = null,
        DateTime? paidTimeMax = null,
        DateTime? salaryDateMin = null,
        DateTime? salaryDateMax = null,
        decimal? actualCostMin = null,
        decimal? actualCostMax = null,
        decimal? currentCostMin = null,
        decimal? currentCostMax = null,
        bool? lockCurrentCost = null,
        Guid? staffId = null,
        Guid? payStructureId = null,
        CancellationToken cancellationToken = default
    );
}
