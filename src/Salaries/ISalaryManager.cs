/*
 * Domain service contract for salaries that recomputes a salary's amounts from a pay structure and
 * issues and checks serial numbers per tenant.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Salaries;

public interface ISalaryManager : IDomainService, ITransientDependency
{
    /// <summary>
    /// All three ids are nullable in this signature.
    /// </summary>
    Task UpdateSalaryAmountAsync(Guid? tenantId, Guid? salaryId, Guid? payStructureId);
    /// <summary>
    /// Returns a new serial number as a string for the given tenant.
    /// </summary>
    Task<string> GetNewSerialNumber(Guid? tenantId);
    Task<bool> IsExistingSerialNumber(Guid? tenantId, string? serialNumber);
}
