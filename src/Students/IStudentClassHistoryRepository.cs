/*
 * Declares filtered listing and counting of StudentClassHistory records by student, class, reason
 * text, change-time range and change type. Both methods take identical filters, and only the list
 * adds sorting and paging.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Students;

public interface IStudentClassHistoryRepository : IRepository<StudentClassHistory, Guid>
{
    /// <summary>
    /// changeType is a nullable StudentClassChangeType, so a caller can pick one change type or
    /// leave the argument out. The paging defaults are a skip of 0 and a take of int.MaxValue.
    /// </summary>
    Task<List<StudentClassHistory>> GetListAsync(
        string? filterText = null,
        Guid? studentId = null,
        Guid? classId = null,
        string? reason = null,
        DateTime? changedTimeMin = null,
        DateTime? changedTimeMax = null,
        StudentClassChangeType? changeType = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    Task<long> GetCountAsync(
        string? filterText = null,
        Guid? studentId = null,
        Guid? classId = null,
        string? reason = null,
        DateTime? changedTimeMin = null,
        DateTime? changedTimeMax = null,
        StudentClassChangeType? changeType = null,
        CancellationToken cancellationToken = default
    );
}
