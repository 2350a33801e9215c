using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.BackgroundWorkers.Quartz;
using Volo.Abp.Data;
using Volo.Abp.Modularity;
using Zaltavan.School.Data;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Students.BackgroundJobs;

namespace Zaltavan.School;

/// <summary>
/// The start: the domain with its EF Core layer and the Quartz workers. Before the workers are
/// scheduled, the schema is created in an empty database and the data seeders run.
/// </summary>
[DependsOn(
    typeof(SchoolEntityFrameworkCoreModule),
    typeof(AbpBackgroundWorkersQuartzModule)
)]
public class SchoolHostModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AppFolderOptions>(context.Services.GetConfiguration().GetSection("AppFolders"));
        // Relative folders are those shipped beside the program.
        PostConfigure<AppFolderOptions>(options =>
        {
            options.ImagesFolder = Path.GetFullPath(options.ImagesFolder, AppContext.BaseDirectory);
            options.FontsFolder = Path.GetFullPath(options.FontsFolder, AppContext.BaseDirectory);
        });
    }

    public override async Task OnPreApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        await context.ServiceProvider.GetRequiredService<ISchoolDbSchemaMigrator>().MigrateAsync();
        await context.ServiceProvider.GetRequiredService<IDataSeeder>().SeedAsync();
    }
}
