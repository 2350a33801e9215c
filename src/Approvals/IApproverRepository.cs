/*
 * Approver repository contract offering single and paged navigation-property lookups, plus list
 * and count queries filtered by approval type, approval state, comment, record, approval id and
 * approver id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Approvals;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals;

public interface IApproverRepository : IRepository<Approver, Guid>
{
    Task<ApproverWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// ApprovalType and ApprovalStatus are taken as nullable enums, and every filter is null by
    /// default, as are sorting and the paging defaults of skip 0 and take int.MaxValue.
    /// </summary>
    Task<List<ApproverWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
                ApprovalType? approvalType = null,
                ApprovalStatus? approvalState = null,
                string approvalComment = null,
                string approvalRecord = null,
                Guid? approvalId = null,
                Guid? approverId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Has no approverId parameter, unlike the navigation list and the count.
    /// </summary>
    Task<List<Approver>> GetListAsync(
        string filterText = null,
        ApprovalType? approvalType = null,
        ApprovalStatus? approvalState = null,
        string approvalComment = null,
        string approvalRecord = null,
        Guid? approvalId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as the navigation list but no sorting or paging, so it can report the
    /// total behind one page of that list.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
        ApprovalType? approvalType = null,
        ApprovalStatus? approvalState = null,
        string approvalComment = null,
        string approvalRecord = null,
        Guid? approvalId = null,
        Guid? approverId = null,
        CancellationToken cancellationToken = default);
}
