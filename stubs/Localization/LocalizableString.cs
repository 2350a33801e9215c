// Stand-in for ABP's localization (Volo.Abp.Localization): a text named in a localization resource.
using System;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.Localization;

public interface ILocalizableString
{
    LocalizedString Localize(IStringLocalizerFactory stringLocalizerFactory);
}

public class LocalizableString : ILocalizableString
{
    public Type ResourceType { get; }
    public string Name { get; }

    public LocalizableString(Type resourceType, string name)
    {
        ResourceType = resourceType;
        Name = name;
    }

    public virtual LocalizedString Localize(IStringLocalizerFactory stringLocalizerFactory)
    {
        return stringLocalizerFactory.Create(ResourceType)[Name];
    }

    public static LocalizableString Create<TResource>(string name)
    {
        return new LocalizableString(typeof(TResource), name);
    }
}
