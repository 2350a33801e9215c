/*
 * Declares Guid-keyed queries for Follow entities on top of the generic repository. The filters
 * cover record text, follow-up and next follow-up time ranges, source, SourceType and RecordType,
 * plus follow-up way, status, student and user ids. GetListWithNavigationPropertiesAsync and
 * GetCountAsync take the same filter set, so the count can be paired with that list for paging.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Follows;

public interface IFollowRepository : IRepository<Follow, Guid>
{
    Task<FollowWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Each time window is given as a separate Min and Max pair. Either bound may be left null.
    /// </summary>
    Task<List<FollowWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null, DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string? source = null, SourceType? sourceType = null, RecordType? recordType = null, Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Leaves out the four id filters, so it cannot narrow by follow-up way, status, student or
    /// user.
    /// </summary>
    Task<List<Follow>> GetListAsync(string? filterText = null, string? record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null, DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string? source = null, SourceType? sourceType = null, RecordType? recordType = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null, DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string? source = null, SourceType? sourceType = null, RecordType? recordType = null, Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null, CancellationToken cancellationToken = default);
}
