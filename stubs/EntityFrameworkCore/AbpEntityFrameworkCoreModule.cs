// Stand-in for ABP's EF Core module (Volo.Abp.EntityFrameworkCore).
using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace Volo.Abp.EntityFrameworkCore
{
    [DependsOn(typeof(AbpDddDomainModule))]
    public class AbpEntityFrameworkCoreModule : AbpModule { }
}
