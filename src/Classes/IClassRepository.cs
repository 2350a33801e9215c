/*
 * Declares Guid-keyed queries for Class entities on top of the generic repository's own members.
 * Callers that need related data use the navigation-property methods.
 * GetListWithNavigationPropertiesAsync and GetCountAsync take the same filters, including
 * classCategoryId, so a paged list and its total can be requested with one set of arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Classes;

public interface IClassRepository : IRepository<Class, Guid>
{
    Task<ClassWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<ClassWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? code = null, string? displayName = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? classCategoryId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as the navigation-property list except classCategoryId, and returns
    /// plain Class entities without related data.
    /// </summary>
    Task<List<Class>> GetListAsync(string? filterText = null, string? name = null, string? code = null, string? displayName = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? code = null, string? displayName = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? classCategoryId = null, CancellationToken cancellationToken = default);
}
