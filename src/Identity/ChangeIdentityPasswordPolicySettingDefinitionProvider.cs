/*
 * Loosens the default password policy by setting the defaults for the non-alphanumeric, lowercase,
 * uppercase and digit requirements to false. Each change is applied only when that setting is
 * already defined.
 */
using Volo.Abp.Identity.Settings;
using Volo.Abp.Localization;
using Volo.Abp.Settings;

namespace Zaltavan.School.Identity;

public class ChangeIdentityPasswordPolicySettingDefinitionProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        var settingRequireNonAlphanumeric = context.GetOrNull(IdentitySettingNames.Password.RequireNonAlphanumeric);
        // GetOrNull returns null when the setting has not been defined, so a missing definition is
        // skipped instead of throwing. The default is stored as the string form of false.
        if (settingRequireNonAlphanumeric != null)
        {
            settingRequireNonAlphanumeric.DefaultValue = false.ToString();
        }
        var settingRequireLowercase = context.GetOrNull(IdentitySettingNames.Password.RequireLowercase);
        if (settingRequireLowercase != null)
        {
            settingRequireLowercase.DefaultValue = false.ToString();
        }
        var settingRequireUppercase = context.GetOrNull(IdentitySettingNames.Password.RequireUppercase);
        if (settingRequireUppercase != null)
        {
            settingRequireUppercase.DefaultValue = false.ToString();
        }
        var settingRequireDigit = context.GetOrNull(IdentitySettingNames.Password.RequireDigit);
        if (settingRequireDigit != null)
        {
            settingRequireDigit.DefaultValue = false.ToString();
        }
    }
}
