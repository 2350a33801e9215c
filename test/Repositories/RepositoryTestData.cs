using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Uow;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Students;

namespace Zaltavan.School.Repositories;

internal static class RepositoryTestData
{
    public static T R<T>(this IServiceProvider sp) where T : notnull => sp.GetRequiredService<T>();

    /// <summary>Stores the rows, made inside the tenant (so they take its id), in one unit of work.</summary>
    public static Task StoreAsync(this SchoolFixture fixture, Guid tenantId, Func<object[]> rows) =>
        fixture.WithUnitOfWorkAsync(tenantId, sp =>
        {
            sp.R<IUnitOfWorkManager>().Current.GetOrAddDbContext<SchoolDbContext>().AddRange(rows());
            return Task.CompletedTask;
        });

    public static Student NewStudent(Guid id, string name, string serialNumber = null, Guid? classId = null, Guid? termId = null) =>
        new(id, null, termId, null, classId, null, null, null, null, name, default, default, true, Guid.NewGuid(), default, serialNumber: serialNumber);
}
