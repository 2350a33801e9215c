/*
 * Domain service contract that returns the total pay amount of one pay structure within a tenant
 * as a decimal, registered as transient through ITransientDependency.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Salaries;

public interface IPayStructureManager : IDomainService, ITransientDependency
{
    Task<decimal> GetTotalPayAmount(Guid? tenantId, Guid payStructureId);
}
