// Stand-in for ABP's localization module (Volo.Abp.Localization): serves IStringLocalizer<T> from embedded JSON texts.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.Settings;

namespace Volo.Abp.Localization;

[DependsOn(typeof(AbpSettingsModule))]
public class AbpLocalizationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Texts come from the resource type's assembly, not from the localization resources
        // registered in ABP's options.
        context.Services.Replace(ServiceDescriptor.Singleton<IStringLocalizerFactory, JsonStringLocalizerFactory>());
        context.Services.Replace(ServiceDescriptor.Transient(typeof(IStringLocalizer<>), typeof(StringLocalizer<>)));
    }
}
