/*
 * Declares Guid-keyed queries for ContactPerson entities on top of the generic repository. They
 * filter by name, surname, full name, ContactPersonType, phone number, description, the primary
 * flag, a display-order range and a student id. The navigation-property list and GetCountAsync
 * share one filter set, so a page with related data and its matching total can be fetched with the
 * same arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Contacts;

public interface IContactPersonRepository : IRepository<ContactPerson, Guid>
{
    Task<ContactPersonWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Sorting is passed as a string, and skipCount and maxResultCount select the page. They
    /// default to 0 and int.MaxValue when a caller omits them.
    /// </summary>
    Task<List<ContactPersonWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, ContactPersonType? contactPersonType = null, string? phoneNumber = null, string? description = null, bool? isPrimary = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as the navigation-property list minus studentId, and returns plain
    /// ContactPerson entities without related data.
    /// </summary>
    Task<List<ContactPerson>> GetListAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, ContactPersonType? contactPersonType = null, string? phoneNumber = null, string? description = null, bool? isPrimary = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, ContactPersonType? contactPersonType = null, string? phoneNumber = null, string? description = null, bool? isPrimary = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null, CancellationToken cancellationToken = default);
}
