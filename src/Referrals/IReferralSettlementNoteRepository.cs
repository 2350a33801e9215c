/*
 * Declares Guid-keyed queries for ReferralSettlementNote entities on top of the generic
 * repository, filterable only by note text and a referral settlement id. The navigation-property
 * list and GetCountAsync share those filters, so they can be paired for paging.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementNoteRepository : IRepository<ReferralSettlementNote, Guid>
{
    Task<ReferralSettlementNoteWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<ReferralSettlementNoteWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? note = null, Guid? referralSettlementId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes only filterText and note, not referralSettlementId, so it cannot narrow notes to one
    /// settlement.
    /// </summary>
    Task<List<ReferralSettlementNote>> GetListAsync(string? filterText = null, string? note = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? note = null, Guid? referralSettlementId = null, CancellationToken cancellationToken = default);
}
