using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Zaltavan.School.Contacts;

namespace Zaltavan.School.Events;

/// <summary>Makes rows, publishes events as the application layer would, and reads the results back.</summary>
internal static class EventTestData
{
    /// <summary>Publishes inside a unit of work; the handlers run when it completes.</summary>
    public static Task PublishAsync(this SchoolFixture fixture, Guid tenantId, object eventData) =>
        fixture.WithUnitOfWorkAsync(tenantId, sp => sp.GetRequiredService<IDistributedEventBus>().PublishAsync(eventData.GetType(), eventData));

    /// <summary>The outbox lines sent to the number ("+86" added when absent), as "TemplateID|param|param…".</summary>
    public static string[] Sms(this SchoolFixture fixture, string phoneNumber) =>
        fixture.OutboxLines(phoneNumber).Select(l => l.Split('\t')).Select(p => p[1] + "|" + p[2]).ToArray();

    public static ContactPerson NewContact(Guid studentId, string phoneNumber, bool isPrimary = true) =>
        new(Guid.NewGuid(), "家长", null, "家长", ContactPersonType.Father, phoneNumber, null, isPrimary, 0) { StudentId = studentId };
}
