/*
 * Leave change repository contract with navigation-property lookups, plus list and count queries
 * filtered by leave state, change reason, a change-time range and leave id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Approvals;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals;

public interface ILeaveChangeRepository : IRepository<LeaveChange, Guid>
{
    /// <summary>
    /// Loads one change by id together with its related entities.
    /// </summary>
    Task<LeaveChangeWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// changeTimeMin and changeTimeMax are separate nullable bounds, so either one can be omitted.
    /// </summary>
    Task<List<LeaveChangeWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
                LeaveStatus? leaveState = null,
                LeaveChangeReason? leaveChangeReason = null,
                DateTime? changeTimeMin = null,
                DateTime? changeTimeMax = null,
                Guid? leaveId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The plain list has no leaveId parameter, while the navigation list and the count both have
    /// one.
    /// </summary>
    Task<List<LeaveChange>> GetListAsync(
        string filterText = null,
        LeaveStatus? leaveState = null,
        LeaveChangeReason? leaveChangeReason = null,
        DateTime? changeTimeMin = null,
        DateTime? changeTimeMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Mirrors the navigation list's filters without sorting or paging, so it can give the total
    /// alongside a page.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
        LeaveStatus? leaveState = null,
        LeaveChangeReason? leaveChangeReason = null,
        DateTime? changeTimeMin = null,
        DateTime? changeTimeMax = null,
        Guid? leaveId = null,
        CancellationToken cancellationToken = default);
}
