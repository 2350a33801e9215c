using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Saas.Tenants;

namespace Zaltavan.School.Background;

/// <summary>Data the background tests share: a tenant row the workers fan out to, polling.</summary>
internal static class BackgroundData
{
    public static async Task<Guid> NewTenantAsync(SchoolFixture fixture)
    {
        var tenantId = Guid.NewGuid();
        await fixture.WithUnitOfWorkAsync(null, sp =>
            sp.GetRequiredService<IRepository<Tenant, Guid>>().InsertAsync(new Tenant(tenantId, "t" + tenantId.ToString("N"))));
        return tenantId;
    }

    /// <summary>Reads until the condition holds, for at most 30 seconds; returns the last value read.</summary>
    public static async Task<T> PollAsync<T>(Func<Task<T>> read, Func<T, bool> done)
    {
        var value = await read();
        for (var deadline = DateTime.UtcNow.AddSeconds(30); !done(value) && DateTime.UtcNow < deadline; value = await read())
            await Task.Delay(200);
        return value;
    }
}
