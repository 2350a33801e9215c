/*
 * Declares list and count queries for ContactWay entities on top of the generic Guid-keyed
 * repository, with no navigation-property variants. Both methods take the same filters, so one set
 * of arguments can be passed to each when paging.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Contacts;

public interface IContactWayRepository : IRepository<ContactWay, Guid>
{
    Task<List<ContactWay>> GetListAsync(string? filterText = null, string? name = null, string? displayName = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? displayName = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default);
}
