/*
 * Leave-school repository contract with navigation-property lookups, plus list and count queries
 * filtered by number, type, a checkout-time range, approval state, reason, remark, check code and
 * student.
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
/// Extends the generic LeaveSchool repository keyed by Guid.
/// </summary>
public interface ILeaveSchoolRepository : IRepository<LeaveSchool, Guid>
{
    /// <summary>
    /// Loads one record by id together with its related entities.
    /// </summary>
    Task<LeaveSchoolWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The checkout time is the only range filter, given as checkoutTimeMin and checkoutTimeMax,
    /// and paging defaults to skip 0 and take up to int.MaxValue.
    /// </summary>
    Task<List<LeaveSchoolWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
                string number = null,
                LeaveSchoolType? leaveSchoolType = null,
                DateTime? checkoutTimeMin = null,
                DateTime? checkoutTimeMax = null,
                ApprovalStatus? approvalState = null,
                string reason = null,
                string remark = null,
                string checkCode = null,
                Guid? studentId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Has no studentId parameter here, unlike the navigation list and the count.
    /// </summary>
    Task<List<LeaveSchool>> GetListAsync(
        string filterText = null,
                string number = null,
                LeaveSchoolType? leaveSchoolType = null,
                DateTime? checkoutTimeMin = null,
                DateTime? checkoutTimeMax = null,
                ApprovalStatus? approvalState = null,
                string reason = null,
                string remark = null,
                string checkCode = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as the navigation list without sorting or paging, so it can total the
    /// rows that list pages through.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
                string number = null,
                LeaveSchoolType? leaveSchoolType = null,
                DateTime? checkoutTimeMin = null,
                DateTime? checkoutTimeMax = null,
                ApprovalStatus? approvalState = null,
                string reason = null,
                string remark = null,
                string checkCode = null,
                Guid? studentId = null,
        CancellationToken cancellationToken = default);
}
