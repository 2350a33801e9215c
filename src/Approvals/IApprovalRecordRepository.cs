/*
 * Approval record repository contract offering single and paged lookups with navigation
 * properties, plus plain list and count queries filtered by optional text, record, comment,
 * approval id and approver id values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Approvals;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Approvals;

public interface IApprovalRecordRepository : IRepository<ApprovalRecord, Guid>
{
    /// <summary>
    /// Loads one record by id together with its related entities.
    /// </summary>
    Task<ApprovalRecordWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The paging defaults skip nothing and take up to int.MaxValue rows, so leaving them out asks
    /// for all matches.
    /// </summary>
    Task<List<ApprovalRecordWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
                string record = null,
                string comment = null,
                Guid? approvalId = null,
                Guid? approverId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike GetListWithNavigationPropertiesAsync and GetCountAsync, this list has no approverId
    /// parameter.
    /// </summary>
    Task<List<ApprovalRecord>> GetListAsync(
        string filterText = null,
        string record = null,
        string comment = null,
        Guid? approvalId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string filterText = null,
        string record = null,
        string comment = null,
        Guid? approvalId = null,
        Guid? approverId = null,
        CancellationToken cancellationToken = default);
}
