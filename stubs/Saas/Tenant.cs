// Stand-in for the SaaS module (Volo.Saas): tenants and editions stored in the project's
// database, and the seeder of the standard editions.
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.Modularity;

namespace Volo.Saas.Tenants
{
    public class Tenant : FullAuditedAggregateRoot<Guid>
    {
        public virtual string Name { get; protected set; }

        protected Tenant() { }

        public Tenant(Guid id, string name) : base(id)
        {
            Name = Check.NotNullOrWhiteSpace(name, nameof(name));
        }
    }
}

namespace Volo.Saas.Editions
{
    public class Edition : FullAuditedAggregateRoot<Guid>
    {
        public virtual string DisplayName { get; protected set; }

        protected Edition() { }

        public Edition(Guid id, string displayName) : base(id)
        {
            DisplayName = Check.NotNullOrWhiteSpace(displayName, nameof(displayName));
        }
    }

    public interface IEditionDataSeeder { Task CreateStandardEditionsAsync(); }

    public class EditionDataSeeder : IEditionDataSeeder, ITransientDependency
    {
        public static readonly string[] StandardEditionNames = { "Standard" };

        private readonly IRepository<Edition, Guid> _editionRepository;
        private readonly IGuidGenerator _guidGenerator;

        public EditionDataSeeder(IRepository<Edition, Guid> editionRepository, IGuidGenerator guidGenerator)
        {
            _editionRepository = editionRepository;
            _guidGenerator = guidGenerator;
        }

        public async Task CreateStandardEditionsAsync()
        {
            foreach (var name in StandardEditionNames)
            {
                if (await _editionRepository.FirstOrDefaultAsync(e => e.DisplayName == name) == null)
                    await _editionRepository.InsertAsync(new Edition(_guidGenerator.Create(), name), autoSave: true);
            }
        }
    }
}

namespace Volo.Saas
{
    [DependsOn(typeof(AbpDddDomainModule))]
    public class SaasDomainModule : AbpModule { }
}
