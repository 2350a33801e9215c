// Stand-in for ABP's localization settings (Volo.Abp.Localization): the default language, "culture;uiCulture".
using Volo.Abp.Settings;

namespace Volo.Abp.Localization;

public static class LocalizationSettingNames
{
    public const string DefaultLanguage = "Abp.Localization.DefaultLanguage";
}

public class LocalizationSettingDefinitionProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        // ABP defaults this setting to English rather than zh-Hans.
        context.Add(new SettingDefinition(LocalizationSettingNames.DefaultLanguage, "zh-Hans;zh-Hans", isVisibleToClients: true));
    }
}
