using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Zaltavan.School.Data;

namespace Zaltavan.School.EntityFrameworkCore;

public class EntityFrameworkCoreSchoolDbSchemaMigrator : ISchoolDbSchemaMigrator, ITransientDependency
{
    private readonly IServiceProvider _serviceProvider;

    public EntityFrameworkCoreSchoolDbSchemaMigrator(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public async Task MigrateAsync()
    {
        // Resolved in its own scope so the DbContext is not tied to a unit of work.
        using var scope = _serviceProvider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<SchoolDbContext>().Database.EnsureCreatedAsync();
    }
}
