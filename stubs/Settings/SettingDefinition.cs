// Stand-in for ABP's setting system (Volo.Abp.Settings): a setting's name and default value.
using Volo.Abp.Localization;

namespace Volo.Abp.Settings;

public class SettingDefinition
{
    public string Name { get; }
    public string DefaultValue { get; set; }
    public ILocalizableString DisplayName { get; set; }
    public ILocalizableString Description { get; set; }
    public bool IsVisibleToClients { get; set; }
    public bool IsInherited { get; set; }
    public bool IsEncrypted { get; set; }

    public SettingDefinition(string name, string defaultValue = null, ILocalizableString displayName = null,
        ILocalizableString description = null, bool isVisibleToClients = false, bool isInherited = true, bool isEncrypted = false)
    {
        Name = name;
        DefaultValue = defaultValue;
        // A missing display name stays null, whereas ABP fills it with the setting's name.
        DisplayName = displayName;
        Description = description;
        IsVisibleToClients = isVisibleToClients;
        IsInherited = isInherited;
        IsEncrypted = isEncrypted;
    }
}
