/*
 * Registers SchoolDbContext with ABP's EF Core integration and points it at PostgreSQL using the
 * "Default" connection string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Zaltavan.School.EntityFrameworkCore;

[DependsOn(
    typeof(SchoolDomainModule),
    typeof(AbpEntityFrameworkCoreModule)
)]
public class SchoolEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Configuration is resolved from the service provider inside the callback, when context
        // options are built, not when the module registers services.
        context.Services.AddAbpDbContext<SchoolDbContext>((serviceProvider, options) =>
            options.UseNpgsql(serviceProvider.GetRequiredService<IConfiguration>().GetConnectionString("Default")));
    }
}
