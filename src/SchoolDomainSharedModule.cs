/*
 * Empty ABP module: declares no dependencies and configures no services.
 */
using Volo.Abp.Modularity;

namespace Zaltavan.School;

public class SchoolDomainSharedModule : AbpModule
{
}
