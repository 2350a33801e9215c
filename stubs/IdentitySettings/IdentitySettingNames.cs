// Stand-in for ABP Identity's setting names and definitions (Volo.Abp.Identity.Settings): the password rules.
using Volo.Abp.Settings;

namespace Volo.Abp.Identity.Settings;

public static class IdentitySettingNames
{
    public static class Password
    {
        private const string Prefix = "Abp.Identity.Password";
        public const string RequireNonAlphanumeric = Prefix + ".RequireNonAlphanumeric";
        public const string RequireLowercase = Prefix + ".RequireLowercase";
        public const string RequireUppercase = Prefix + ".RequireUppercase";
        public const string RequireDigit = Prefix + ".RequireDigit";
    }
}

public class IdentitySettingDefinitionProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        // Only these four password rules are defined, so the others that ABP defines, such as the
        // required length, read as null here.
        context.Add(
            new SettingDefinition(IdentitySettingNames.Password.RequireNonAlphanumeric, "true"),
            new SettingDefinition(IdentitySettingNames.Password.RequireLowercase, "true"),
            new SettingDefinition(IdentitySettingNames.Password.RequireUppercase, "true"),
            new SettingDefinition(IdentitySettingNames.Password.RequireDigit, "true"));
    }
}
