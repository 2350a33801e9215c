// Stand-in for ABP's setting system (Volo.Abp.Settings): collects every SettingDefinitionProvider registered in the
// application; a provider runs after those of the assemblies its assembly references (so a provider can change the
// definitions of the libraries it builds on), else in registration order.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Settings;

public class AbpSettingsModule : AbpModule
{
    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        var providers = context.Services.GetImplementationTypes(typeof(SettingDefinitionProvider).IsAssignableFrom);
        var assemblies = providers.Select(t => t.Assembly).Distinct().ToList();
        int Depth(Assembly assembly) => assembly.GetReferencedAssemblies()
            .Select(name => assemblies.FirstOrDefault(a => a.GetName().Name == name.Name))
            .Where(a => a != null && a != assembly)
            .Select(a => Depth(a) + 1)
            .DefaultIfEmpty(0)
            .Max();
        providers = providers.OrderBy(t => Depth(t.Assembly)).ToList();
        context.Services.Configure<AbpSettingOptions>(options => options.DefinitionProviders.AddIfNotContains(providers));
    }
}
