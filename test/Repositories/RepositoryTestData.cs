using System;
using Microsoft.Extensions.DependencyInjection;
using Zaltavan.School.Students;

namespace Zaltavan.School.Repositories;

internal static class RepositoryTestData
{
    public static T R<T>(this IServiceProvider sp) where T : notnull => sp.GetRequiredService<T>();

    public static Student NewStudent(Guid id, string name, string serialNumber = null, Guid? classId = null, Guid? termId = null) =>
        new(id, null, termId, null, classId, null, null, null, null, name, default, default, true, Guid.NewGuid(), default, serialNumber: serialNumber);
}
