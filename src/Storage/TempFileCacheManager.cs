using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Storage;

/// <summary>
/// Holds uploaded bytes in the distributed cache under a caller-chosen token for a short time.
/// </summary>
public class TempFileCacheManager : ITempFileCacheManager, ITransientDependency
{
    private readonly IDistributedCache<byte[]> _cache;
    
    public TempFileCacheManager(IDistributedCache<byte[]> cache) 
    {
        _cache = cache;
    }

    public async Task SetFileAsync(string token, byte[] content)
    {
        // Set replaces any entry already stored under the token, content and expiry alike.
        // Entries expire ten minutes after being set, whether or not they are read.
        await _cache.SetAsync(token,
            content,
            new DistributedCacheEntryOptions
            {
                AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10)
            });
    }

    public async Task<byte[]> GetFileAsync(string token)
    {
        // Returns null for an unknown or expired token.
        return await _cache.GetAsync(token);
    }
}
