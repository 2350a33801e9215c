/*
 * Declares Guid-keyed queries for ClassStaff entities on top of the generic repository. The
 * filters cover three role flags, a description, a display-order range and subject, class and
 * staff ids. The navigation-property list and GetCountAsync take identical filters, so the count
 * can size a page of that list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Classes;

public interface IClassStaffRepository : IRepository<ClassStaff, Guid>
{
    Task<ClassStaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<ClassStaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, Guid? classId = null, Guid? staffId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Accepts subjectId but not classId or staffId, so it cannot narrow by class or staff the way
    /// the navigation-property list and the count can.
    /// </summary>
    Task<List<ClassStaff>> GetListAsync(string? filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, bool? isClassAdviser = null, bool? isHeadTeacher = null, bool? isAssistantTeacher = null, string? description = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? subjectId = null, Guid? classId = null, Guid? staffId = null, CancellationToken cancellationToken = default);
}
