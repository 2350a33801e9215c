/*
 * Leave repository contract with single and paged navigation-property lookups, plus plain list and
 * count queries whose filters cover number, type, begin, end and closed time ranges, a duration
 * range, reason, leave and approval state, and applicant.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Approvals;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals;

/// <summary>
/// Extends the generic Leave repository keyed by Guid, so standard create, read, update and delete
/// operations come from there.
/// </summary>
public interface ILeaveRepository : IRepository<Leave, Guid>
{
    /// <summary>
    /// Loads one leave by id together with its related entities.
    /// </summary>
    Task<LeaveWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Each time and duration filter comes as a Min/Max pair, so begin, end and closed times can be
    /// bounded separately, and the durations are doubles while the other ranges are DateTime
    /// values.
    /// </summary>
    Task<List<LeaveWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
                string number = null,
        LeaveType? leaveType = null,
                DateTime? beginTimeMin = null,
                DateTime? beginTimeMax = null,
                DateTime? endTimeMin = null,
                DateTime? endTimeMax = null,
                DateTime? closedTimeMin = null,
                DateTime? closedTimeMax = null,
                double? durationMin = null,
                double? durationMax = null,
        string reason = null,
        LeaveStatus? leaveState = null,
        ApprovalStatus? approvalState = null,
                Guid? applicantId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The plain list has no applicantId parameter, unlike the navigation list and the count.
    /// </summary>
    Task<List<Leave>> GetListAsync(
        string filterText = null,
                string number = null,
                LeaveType? leaveType = null,
                DateTime? beginTimeMin = null,
                DateTime? beginTimeMax = null,
                DateTime? endTimeMin = null,
                DateTime? endTimeMax = null,
                DateTime? closedTimeMin = null,
                DateTime? closedTimeMax = null,
                double? durationMin = null,
                double? durationMax = null,
        string reason = null,
        LeaveStatus? leaveState = null,
        ApprovalStatus? approvalState = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes exactly the navigation list's filters, minus sorting and paging, so it can total the
    /// rows that list pages through.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
                string number = null,
                LeaveType? leaveType = null,
                DateTime? beginTimeMin = null,
                DateTime? beginTimeMax = null,
                DateTime? endTimeMin = null,
                DateTime? endTimeMax = null,
                DateTime? closedTimeMin = null,
                DateTime? closedTimeMax = null,
                double? durationMin = null,
                double? durationMax = null,
        string reason = null,
        LeaveStatus? leaveState = null,
        ApprovalStatus? approvalState = null,
                Guid? applicantId = null,
        CancellationToken cancellationToken = default);
}
