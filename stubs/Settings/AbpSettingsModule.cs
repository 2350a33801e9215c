// Stand-in for ABP's setting system (Volo.Abp.Settings): collects every SettingDefinitionProvider
// registered in the application, in registration order.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Settings;

public class AbpSettingsModule : AbpModule
{
    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        var providers = context.Services
            .Select(s => s.ImplementationType)
            .Where(t => t != null && !t.IsAbstract && typeof(SettingDefinitionProvider).IsAssignableFrom(t))
            .Distinct()
            .ToList();
        context.Services.Configure<AbpSettingOptions>(options => options.DefinitionProviders.AddIfNotContains(providers));
    }
}
