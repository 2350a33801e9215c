/*
 * Declares list and count queries for FollowUpWay entities on the generic Guid-keyed repository.
 * They filter by name, description and a display-order range. Both methods take the same filters,
 * so a list page and its total share one argument set.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Follows;

public interface IFollowUpWayRepository : IRepository<FollowUpWay, Guid>
{
    Task<List<FollowUpWay>> GetListAsync(string? filterText = null, string? name = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default);
}
