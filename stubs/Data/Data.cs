// Stand-in for ABP's data helpers (Volo.Abp.Data): extra properties, concurrency stamps and data
// seeding, where the seeder runs every IDataSeedContributor in its own scope and unit of work.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Uow;

namespace Volo.Abp.Data
{
    [Serializable]
    public class ExtraPropertyDictionary : Dictionary<string, object>
    {
        public ExtraPropertyDictionary() { }
        public ExtraPropertyDictionary(IDictionary<string, object> dictionary) : base(dictionary) { }
    }

    public interface IHasExtraProperties { ExtraPropertyDictionary ExtraProperties { get; } }

    public static class HasExtraPropertiesExtensions
    {
        /// <summary>Extra properties start empty: no object-extension defaults are defined here.</summary>
        public static void SetDefaultsForExtraProperties(this IHasExtraProperties source) { }
    }

    public static class ConcurrencyStampExtensions
    {
        public static void SetConcurrencyStampIfNotNull(this IHasConcurrencyStamp entity, string concurrencyStamp)
        {
            if (!string.IsNullOrEmpty(concurrencyStamp)) entity.ConcurrencyStamp = concurrencyStamp;
        }
    }

    /// <summary>
    /// Holds only the tenant id here; ABP's DataSeedContext also carries a properties dictionary
    /// for contributors.
    /// </summary>
    public class DataSeedContext
    {
        public Guid? TenantId { get; set; }
        public DataSeedContext(Guid? tenantId = null) { TenantId = tenantId; }
    }

    public interface IDataSeedContributor { Task SeedAsync(DataSeedContext context); }

    public interface IDataSeeder { Task SeedAsync(DataSeedContext context = null); }

    public class DataSeedContributorList : List<Type> { }

    public class DataSeeder : IDataSeeder, ITransientDependency
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly DataSeedContributorList _contributors;

        public DataSeeder(IServiceScopeFactory scopeFactory, DataSeedContributorList contributors)
        {
            _scopeFactory = scopeFactory;
            _contributors = contributors;
        }

        public async Task SeedAsync(DataSeedContext context = null)
        {
            context ??= new DataSeedContext();
            foreach (var type in _contributors)
            {
                using var scope = _scopeFactory.CreateScope();
                var uowManager = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>();
                using var uow = uowManager.Begin(requiresNew: true);
                await ((IDataSeedContributor)scope.ServiceProvider.GetRequiredService(type)).SeedAsync(context);
                await uow.CompleteAsync();
            }
        }
    }
}
