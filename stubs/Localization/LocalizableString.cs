// Stand-in for ABP's localization (Volo.Abp.Localization): a text named in a localization resource.
using System;

namespace Volo.Abp.Localization;

public interface ILocalizableString
{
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

    public static LocalizableString Create<TResource>(string name)
    {
        return new LocalizableString(typeof(TResource), name);
    }
}
