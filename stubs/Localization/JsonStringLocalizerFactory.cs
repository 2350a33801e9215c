// Stand-in for ABP's localization (Volo.Abp.Localization): IStringLocalizer<T> over the JSON texts
// ({"culture":"..","texts":{..}}) embedded in typeof(T)'s assembly, in the current UI culture.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.Localization;

public class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly ConcurrentDictionary<Assembly, JsonStringLocalizer> _localizers = new();

    /// <summary>
    /// All resource types in one assembly share one set of texts, read once, while ABP keeps each
    /// resource's texts apart.
    /// </summary>
    public IStringLocalizer Create(Type resourceSource) =>
        _localizers.GetOrAdd(resourceSource.Assembly, a => new JsonStringLocalizer(ReadTexts(a)));

    public IStringLocalizer Create(string baseName, string location) =>
        Create(Assembly.Load(location).GetType(baseName, true));

    private static Dictionary<string, Dictionary<string, string>> ReadTexts(Assembly assembly)
    {
        var cultures = new Dictionary<string, Dictionary<string, string>>();
        foreach (var resourceName in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".json")))
        {
            using var stream = assembly.GetManifestResourceStream(resourceName);
            using var document = JsonDocument.Parse(stream!);
            if (!document.RootElement.TryGetProperty("culture", out var culture) ||
                !document.RootElement.TryGetProperty("texts", out var texts))
            {
                continue;
            }
            if (!cultures.TryGetValue(culture.GetString()!, out var dictionary))
            {
                cultures[culture.GetString()!] = dictionary = new Dictionary<string, string>();
            }
            foreach (var text in texts.EnumerateObject())
            {
                dictionary[text.Name] = text.Value.GetString();
            }
        }
        return cultures;
    }
}

public class JsonStringLocalizer : IStringLocalizer
{
    /// <summary>
    /// The last fallback is fixed here, whereas ABP falls back to the default culture configured
    /// for each resource.
    /// </summary>
    private const string FallbackCulture = "zh-Hans";
    private readonly Dictionary<string, Dictionary<string, string>> _cultures;

    public JsonStringLocalizer(Dictionary<string, Dictionary<string, string>> cultures)
    {
        _cultures = cultures;
    }

    public LocalizedString this[string name]
    {
        get
        {
            var value = CultureChain().Select(c => _cultures.GetValueOrDefault(c)?.GetValueOrDefault(name)).FirstOrDefault(v => v != null);
            return new LocalizedString(name, value ?? name, value == null);
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            var text = this[name];
            return new LocalizedString(name, string.Format(CultureInfo.CurrentCulture, text.Value, arguments), text.ResourceNotFound);
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
    {
        var chain = includeParentCultures ? CultureChain() : CultureChain().Take(1);
        return chain.SelectMany(c => _cultures.GetValueOrDefault(c) ?? new Dictionary<string, string>())
            .GroupBy(t => t.Key)
            .Select(g => new LocalizedString(g.Key, g.First().Value));
    }

    private static IEnumerable<string> CultureChain()
    {
        for (var culture = CultureInfo.CurrentUICulture; !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
        {
            yield return culture.Name;
        }
        yield return FallbackCulture;
    }
}
