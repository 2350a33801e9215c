// Stand-in for ABP's setting system (Volo.Abp.Settings): reads a setting from configuration
// ("Settings:<name>") or else from its definition's default.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings;

public interface ISettingProvider
{
    Task<string> GetOrNullAsync(string name);
}

public static class SettingProviderExtensions
{
    public static async Task<T> GetAsync<T>(this ISettingProvider settingProvider, string name, T defaultValue = default)
        where T : struct
    {
        var value = await settingProvider.GetOrNullAsync(name);
        return value?.To<T>() ?? defaultValue;
    }
}

public class AbpSettingOptions
{
    public List<Type> DefinitionProviders { get; } = new();
}

public class SettingDefinitionManager : ISingletonDependency
{
    private readonly Lazy<Dictionary<string, SettingDefinition>> _definitions;

    public SettingDefinitionManager(IServiceProvider serviceProvider, IOptions<AbpSettingOptions> options)
    {
        _definitions = new Lazy<Dictionary<string, SettingDefinition>>(() =>
        {
            var context = new SettingDefinitionContext();
            using var scope = serviceProvider.CreateScope();
            foreach (var providerType in options.Value.DefinitionProviders)
            {
                ((SettingDefinitionProvider)scope.ServiceProvider.GetRequiredService(providerType)).Define(context);
            }
            return context.Settings;
        });
    }

    public virtual SettingDefinition GetOrNull(string name) => _definitions.Value.GetValueOrDefault(name);
}

public class SettingProvider : ISettingProvider, ITransientDependency
{
    private readonly IConfiguration _configuration;
    private readonly SettingDefinitionManager _definitionManager;

    public SettingProvider(IConfiguration configuration, SettingDefinitionManager definitionManager)
    {
        _configuration = configuration;
        _definitionManager = definitionManager;
    }

    public virtual Task<string> GetOrNullAsync(string name)
    {
        var definition = _definitionManager.GetOrNull(name);
        if (definition == null)
        {
            return Task.FromResult<string>(null);
        }
        // Only configuration and the definition's default are consulted, whereas ABP first checks
        // values stored for the user, the tenant and globally, and decrypts encrypted settings.
        return Task.FromResult(_configuration["Settings:" + name] ?? definition.DefaultValue);
    }
}
