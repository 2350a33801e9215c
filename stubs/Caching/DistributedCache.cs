// Stand-in for ABP's typed distributed cache (Volo.Abp.Caching): items stored as JSON in Microsoft's
// IDistributedCache under "<item type full name>:<key.ToString()>".
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using IMsDistributedCache = Microsoft.Extensions.Caching.Distributed.IDistributedCache;

namespace Volo.Abp.Caching;

public interface IDistributedCache<TCacheItem> : IDistributedCache<TCacheItem, string>
    where TCacheItem : class
{
}

public interface IDistributedCache<TCacheItem, TCacheKey>
    where TCacheItem : class
{
    TCacheItem Get(TCacheKey key);
    Task<TCacheItem> GetAsync(TCacheKey key);
    TCacheItem GetOrAdd(TCacheKey key, Func<TCacheItem> factory, Func<DistributedCacheEntryOptions> optionsFactory = null);
    Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options = null);
    void Remove(TCacheKey key);
}

public class DistributedCache<TCacheItem> : DistributedCache<TCacheItem, string>, IDistributedCache<TCacheItem>
    where TCacheItem : class
{
    public DistributedCache(IMsDistributedCache cache) : base(cache)
    {
    }
}

public class DistributedCache<TCacheItem, TCacheKey> : IDistributedCache<TCacheItem, TCacheKey>
    where TCacheItem : class
{
    protected IMsDistributedCache Cache { get; }

    public DistributedCache(IMsDistributedCache cache)
    {
        Cache = cache;
    }

    /// <summary>
    /// Keys carry no tenant or cache name prefix here, so entries are shared across tenants; ABP's
    /// key normalizer adds both.
    /// </summary>
    protected virtual string NormalizeKey(TCacheKey key) => typeof(TCacheItem).FullName + ":" + key;

    protected virtual TCacheItem Deserialize(byte[] bytes) => bytes == null ? null : JsonSerializer.Deserialize<TCacheItem>(bytes);

    public virtual TCacheItem Get(TCacheKey key) => Deserialize(Cache.Get(NormalizeKey(key)));

    public virtual async Task<TCacheItem> GetAsync(TCacheKey key) => Deserialize(await Cache.GetAsync(NormalizeKey(key)));

    public virtual TCacheItem GetOrAdd(TCacheKey key, Func<TCacheItem> factory, Func<DistributedCacheEntryOptions> optionsFactory = null)
    {
        var item = Get(key);
        if (item != null)
        {
            return item;
        }
        item = factory();
        // Empty entry options mean no expiration here; ABP falls back to its global cache entry
        // options.
        Cache.Set(NormalizeKey(key), JsonSerializer.SerializeToUtf8Bytes(item), optionsFactory?.Invoke() ?? new DistributedCacheEntryOptions());
        return item;
    }

    public virtual Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options = null) =>
        Cache.SetAsync(NormalizeKey(key), JsonSerializer.SerializeToUtf8Bytes(value), options ?? new DistributedCacheEntryOptions());

    public virtual void Remove(TCacheKey key) => Cache.Remove(NormalizeKey(key));
}
