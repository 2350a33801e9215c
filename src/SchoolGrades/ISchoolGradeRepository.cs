/*
 * Query and bulk-delete contract for school grades on top of the ABP generic repository for
 * SchoolGrade keyed by Guid. A bulk delete, a paged list and a count share filters on name,
 * description, stage, group and a process-sequence range. Because the filters match, the count can
 * preview how many grades a delete with the same arguments targets.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.SchoolGrades;

public interface ISchoolGradeRepository : IRepository<SchoolGrade, Guid>
{
    /// <summary>
    /// Removes grades selected by the filters below; every filter defaults to null in the
    /// signature.
    /// </summary>
    Task DeleteAllAsync(
        string? filterText = null,
        string? name = null,
        string? description = null,
        string? stage = null,
        string? group = null,
        int? processSequenceMin = null,
        int? processSequenceMax = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Sorting and paging default to int.MaxValue results from offset 0.
    /// </summary>
    Task<List<SchoolGrade>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? description = null,
        string? stage = null,
        string? group = null,
        int? processSequenceMin = null,
        int? processSequenceMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Same filters as DeleteAllAsync and GetListAsync, without sorting or paging.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? description = null,
        string? stage = null,
        string? group = null,
        int? processSequenceMin = null,
        int? processSequenceMax = null,
        CancellationToken cancellationToken = default);
}
