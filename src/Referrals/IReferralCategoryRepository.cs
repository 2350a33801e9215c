/*
 * Declares list and count queries for ReferralCategory entities on the generic Guid-keyed
 * repository. They filter by name, alias, display name, code, description, ReferralType, the
 * active flag and a display-order range. Both methods take identical filters, so a paged list and
 * its total can share arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

public interface IReferralCategoryRepository : IRepository<ReferralCategory, Guid>
{
    Task<List<ReferralCategory>> GetListAsync(string? filterText = null, string? name = null, string? alias = null, string? displayName = null, string? code = null, string? description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? alias = null, string? displayName = null, string? code = null, string? description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default);
}
