/*
 * Declares filtered listing and counting of StudentClass records, each of which carries a
 * studentId and a classId. The filters cover the major flag, check-in and check-out date ranges
 * with their reason texts, description, active flag and display-order range. The count takes
 * exactly the list's filters, so a page and its total come from the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Students;

public interface IStudentClassRepository : IRepository<StudentClass, Guid>
{
    /// <summary>
    /// isMajor and isActive are nullable booleans, so each can be matched as true, false or left
    /// unset. The paging defaults are a skip of 0 and a take of int.MaxValue.
    /// </summary>
    Task<List<StudentClass>> GetListAsync(
        string? filterText = null,
        Guid? studentId = null,
        Guid? classId = null,
        bool? isMajor = null,
        DateTime? checkInDateMin = null,
        DateTime? checkInDateMax = null,
        string? checkInReason = null,
        DateTime? checkOutDateMin = null,
        DateTime? checkOutDateMax = null,
        string? checkOutReason = null,
        string? description = null,
        bool? isActive = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? studentId = null,
        Guid? classId = null,
        bool? isMajor = null,
        DateTime? checkInDateMin = null,
        DateTime? checkInDateMax = null,
        string? checkInReason = null,
        DateTime? checkOutDateMin = null,
        DateTime? checkOutDateMax = null,
        string? checkOutReason = null,
        string? description = null,
        bool? isActive = null,
        int? displayOrderMin = null,
        int? displayOrderMax = null,
        CancellationToken cancellationToken = default
    );
}
