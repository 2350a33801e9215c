using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;
using Zaltavan.School.Common;
using Zaltavan.School.Contacts;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Students;

namespace Zaltavan.School.Events;

/// <summary>Makes rows, publishes events as the application layer would, and reads the results back.</summary>
internal static class EventTestData
{
    public static string NewPhone() => "13" + Random.Shared.NextInt64(100_000_000, 999_999_999);

    /// <summary>Inserts the rows made by <paramref name="rows"/> inside a unit of work of the tenant (so they take its id).</summary>
    public static Task SeedAsync(this SchoolFixture fixture, Guid tenantId, Func<object[]> rows) =>
        fixture.WithUnitOfWorkAsync(tenantId, sp =>
        {
            sp.GetRequiredService<IUnitOfWorkManager>().Current.GetOrAddDbContext<SchoolDbContext>().AddRange(rows());
            return Task.CompletedTask;
        });

    /// <summary>Publishes inside a unit of work; the handlers run when it completes.</summary>
    public static Task PublishAsync(this SchoolFixture fixture, Guid tenantId, object eventData) =>
        fixture.WithUnitOfWorkAsync(tenantId, sp => sp.GetRequiredService<IDistributedEventBus>().PublishAsync(eventData.GetType(), eventData));

    public static Task<T> GetAsync<T>(this SchoolFixture fixture, Guid tenantId, Guid id) where T : class, IEntity<Guid> =>
        fixture.WithUnitOfWorkAsync(tenantId, sp => sp.GetRequiredService<IRepository<T, Guid>>().GetAsync(id));

    /// <summary>The outbox lines sent to the number ("+86" added when absent), as "TemplateID|param|param…".</summary>
    public static string[] Sms(this SchoolFixture fixture, string phoneNumber)
    {
        var to = phoneNumber.StartsWith("+86") ? phoneNumber : "+86" + phoneNumber;
        return File.Exists(fixture.OutboxFile)
            ? File.ReadAllLines(fixture.OutboxFile).Select(l => l.Split('\t')).Where(p => p[0] == to).Select(p => p[1] + "|" + p[2]).ToArray()
            : Array.Empty<string>();
    }

    public static Student NewStudent(string name, string phoneNumber, Guid? appUserId = null, DateTime? checkInDate = null, Guid? classId = null) =>
        new(Guid.NewGuid(), appUserId, null, null, classId, null, null, null, null, name, Gender.Male, StudentStatus.InSchool, true,
            Guid.Empty, StudentProcessStatus.Completed, phoneNumber: phoneNumber, checkInDate: checkInDate, fullName: name);

    public static ContactPerson NewContact(Guid studentId, string phoneNumber, bool isPrimary = true) =>
        new(Guid.NewGuid(), "家长", null, "家长", ContactPersonType.Father, phoneNumber, null, isPrimary, 0) { StudentId = studentId };
}
