/*
 * Checks setting values as the running application resolves them. Every setting the school
 * provider defines must come back as its default, and the identity password character rules must
 * read false.
 */
using System.Threading.Tasks;
using Volo.Abp.Identity.Settings;
using Volo.Abp.Settings;
using Xunit;
using Zaltavan.School.Settings;

namespace Zaltavan.School.Events;

[Collection(SchoolCollection.Name)]
public class SettingTests
{
    private readonly SchoolFixture _fixture;

    public SettingTests(SchoolFixture fixture) { _fixture = fixture; }

    [Fact]
    public async Task Every_school_setting_resolves_to_its_default()
    {
        var definitions = new SettingDefinitionContext();
        new SchoolSettingDefinitionProvider().Define(definitions);
        var settings = _fixture.Get<ISettingProvider>();
        // The count guard keeps the loop from passing vacuously on an empty definition set.
        Assert.True(definitions.Settings.Count > 50);
        foreach (var definition in definitions.Settings.Values)
            Assert.Equal(definition.DefaultValue, await settings.GetOrNullAsync(definition.Name));
    }

    [Fact]
    public async Task Identity_password_rules_are_lowered()
    {
        var settings = _fixture.Get<ISettingProvider>();
        foreach (var name in new[]
                 {
                     IdentitySettingNames.Password.RequireNonAlphanumeric, IdentitySettingNames.Password.RequireLowercase,
                     IdentitySettingNames.Password.RequireUppercase, IdentitySettingNames.Password.RequireDigit
                 })
            Assert.False(await settings.GetAsync(name, true));
    }
}
