/*
 * Seeds the standard SaaS editions when data seeding runs, under the tenant given in the seed
 * context.
 */
using System;
using System.Threading.Tasks;

using Volo.Abp.DependencyInjection;
using Volo.Abp.Uow;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Guids;
using Volo.Saas.Editions;

namespace Zaltavan.School.Saas
{
    public class SaasDataSeedContributor : IDataSeedContributor, ITransientDependency
    {
        private readonly IEditionDataSeeder _editionDataSeeder;
        private readonly ICurrentTenant _currentTenant;

        public SaasDataSeedContributor(
            IEditionDataSeeder editionDataSeeder,
            ICurrentTenant currentTenant
            )
        {
            _editionDataSeeder = editionDataSeeder;
            _currentTenant = currentTenant;
        }

        [UnitOfWork]
        public virtual async Task SeedAsync(DataSeedContext context)
        {
            // context?.TenantId yields null when the context itself is null. A missing context
            // therefore seeds with the tenant cleared, the same as a context whose TenantId is
            // null.
            using (_currentTenant.Change(context?.TenantId))
            {
                 await _editionDataSeeder.CreateStandardEditionsAsync();
            }
        }
    }
}
