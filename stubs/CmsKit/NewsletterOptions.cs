// Stand-in for CMS Kit Pro's newsletter options (Volo.CmsKit.Newsletters) and its domain module (Volo.CmsKit).
using System.Collections.Generic;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace Volo.CmsKit.Newsletters
{
    public class NewsletterOptions
    {
        public Dictionary<string, NewsletterPreferenceDefinition> Preferences { get; } = new();

        public NewsletterOptions AddPreference(string preference, NewsletterPreferenceDefinition definition)
        {
            Preferences[preference] = definition;
            return this;
        }
    }

    public class NewsletterPreferenceDefinition
    {
        public ILocalizableString DisplayPreference { get; }
        public ILocalizableString PrivacyMessageTitle { get; }

        public NewsletterPreferenceDefinition(ILocalizableString displayPreference, ILocalizableString privacyMessageTitle = null)
        {
            DisplayPreference = displayPreference;
            PrivacyMessageTitle = privacyMessageTitle;
        }
    }
}

namespace Volo.CmsKit
{
    /// <summary>
    /// Empty here, with no module dependencies or services, unlike CMS Kit Pro's domain module.
    /// </summary>
    public class CmsKitProDomainModule : AbpModule
    {
    }
}
