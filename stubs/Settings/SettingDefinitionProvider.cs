// Stand-in for ABP's setting system (Volo.Abp.Settings): the definition providers and the context they fill.
using System.Collections.Generic;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings;

public interface ISettingDefinitionContext
{
    SettingDefinition GetOrNull(string name);
    void Add(params SettingDefinition[] definitions);
}

public class SettingDefinitionContext : ISettingDefinitionContext
{
    public Dictionary<string, SettingDefinition> Settings { get; } = new();

    public virtual SettingDefinition GetOrNull(string name) => Settings.GetValueOrDefault(name);

    public virtual void Add(params SettingDefinition[] definitions)
    {
        foreach (var definition in definitions)
        {
            Settings[definition.Name] = definition;
        }
    }
}

public abstract class SettingDefinitionProvider : ITransientDependency
{
    public abstract void Define(ISettingDefinitionContext context);
}
