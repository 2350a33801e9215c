/*
 * Declares queries and a bulk delete over Staff records. The filters cover name parts, serial
 * number, gender, phone and ID numbers, onboarding and departure date ranges, and quit status. The
 * bulk delete, the navigation list and the count share the same filter set, including appUserId
 * and jobId. A caller can therefore count what a filter matches before deleting it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Common;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

public interface IStaffRepository : IRepository<Staff, Guid>
{
    /// <summary>
    /// Takes filters only, with no id list and no paging. The set it targets is fixed by the same
    /// arguments that GetCountAsync accepts.
    /// </summary>
    Task DeleteAllAsync(
        string? filterText = null,
        string? name = null,
        string? surname = null,
        string? fullName = null,
        string? serialNumber = null,
        Gender? gender = null,
        string? phoneNumber = null,
        string? iDNumber = null,
        DateTime? onboardDateMin = null,
        DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null,
        DateTime? departureDateMax = null,
        bool? isQuit = null,
        Guid? appUserId = null,
        Guid? jobId = null,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Reads one staff record by its Guid id, together with its navigation properties.
    /// </summary>
    Task<StaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<StaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        string? surname = null,
        string? fullName = null,
        string? serialNumber = null,
        Gender? gender = null,
        string? phoneNumber = null,
        string? iDNumber = null,
        DateTime? onboardDateMin = null,
        DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null,
        DateTime? departureDateMax = null,
        bool? isQuit = null,
        Guid? appUserId = null,
        Guid? jobId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Returns bare entities and, unlike the navigation list and the count, has no appUserId or
    /// jobId filter. It cannot be narrowed by user account or job through its arguments.
    /// </summary>
    Task<List<Staff>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? surname = null,
        string? fullName = null,
        string? serialNumber = null,
        Gender? gender = null,
        string? phoneNumber = null,
        string? iDNumber = null,
        DateTime? onboardDateMin = null,
        DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null,
        DateTime? departureDateMax = null,
        bool? isQuit = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Accepts exactly the filters of DeleteAllAsync, no more and no fewer.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? surname = null,
        string? fullName = null,
        string? serialNumber = null,
        Gender? gender = null,
        string? phoneNumber = null,
        string? iDNumber = null,
        DateTime? onboardDateMin = null,
        DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null,
        DateTime? departureDateMax = null,
        bool? isQuit = null,
        Guid? appUserId = null,
        Guid? jobId = null,
        CancellationToken cancellationToken = default
    );
}
