/*
 * Bunk repository contract with navigation-property lookups, plus list and count queries filtered
 * by number, name, description, user, student and staff ids, status, check-in and checkout ranges,
 * and room.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Bunks;

/// <summary>
/// Extends the generic Bunk repository keyed by Guid.
/// </summary>
public interface IBunkRepository : IRepository<Bunk, Guid>
{
    /// <summary>
    /// Loads one bunk by id together with its related entities.
    /// </summary>
    Task<BunkWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Check-in and checkout each come as a Min/Max DateTime pair, userId, studentId and staffId
    /// are separate filters, and paging defaults to skip 0 and take up to int.MaxValue.
    /// </summary>
    Task<List<BunkWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null,
                string number = null,
                string name = null,
                string description = null,
                Guid? userId = null,
                Guid? studentId = null,
                Guid? staffId = null,
                BunkStatus? state = null,
                DateTime? checkinTimeMin = null,
                DateTime? checkinTimeMax = null,
                DateTime? checkoutTimeMin = null,
                DateTime? checkoutTimeMax = null,
                Guid? roomId = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes no roomId, unlike the navigation list and the count.
    /// </summary>
    Task<List<Bunk>> GetListAsync(
        string filterText = null,
                string number = null,
                string name = null,
                string description = null,
                Guid? userId = null,
                Guid? studentId = null,
                Guid? staffId = null,
                BunkStatus? state = null,
                DateTime? checkinTimeMin = null,
                DateTime? checkinTimeMax = null,
                DateTime? checkoutTimeMin = null,
                DateTime? checkoutTimeMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as the navigation list, roomId included, without sorting or paging,
    /// to total the rows that list pages through.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
                string number = null,
                string name = null,
                string description = null,
                Guid? userId = null,
                Guid? studentId = null,
                Guid? staffId = null,
                BunkStatus? state = null,
                DateTime? checkinTimeMin = null,
                DateTime? checkinTimeMax = null,
                DateTime? checkoutTimeMin = null,
                DateTime? checkoutTimeMax = null,
                Guid? roomId = null,
        CancellationToken cancellationToken = default);
}
