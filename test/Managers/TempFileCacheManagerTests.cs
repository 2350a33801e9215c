/*
 * Tests for the temporary file cache keyed by token. A stored file is read back, a reused token
 * replaces the content, an unknown token gives null, and entries expire ten minutes after being
 * set. Expiry is checked by shifting the memory cache's clock rather than waiting.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Options;
using Xunit;
using Zaltavan.School.Storage;

namespace Zaltavan.School.Managers;

[Collection(SchoolCollection.Name)]
public class TempFileCacheManagerTests
{
    private readonly SchoolFixture _fixture;

    public TempFileCacheManagerTests(SchoolFixture fixture) { _fixture = fixture; }

    /// <summary>
    /// Reports the real UTC time moved ahead by the given offset.
    /// </summary>
    private sealed class LaterClock(TimeSpan offset) : ISystemClock { public DateTimeOffset UtcNow => DateTimeOffset.UtcNow + offset; }

    [Fact]
    public async Task A_file_set_under_a_token_is_read_back_and_a_reused_token_takes_the_new_content()
    {
        var token = Guid.NewGuid().ToString("N");
        await _fixture.Get<ITempFileCacheManager>().SetFileAsync(token, new byte[] { 1, 2, 3 });
        await _fixture.Get<ITempFileCacheManager>().SetFileAsync(token, new byte[] { 9 });

        Assert.Equal(new byte[] { 9 }, await _fixture.Get<ITempFileCacheManager>().GetFileAsync(token));
        Assert.Null(await _fixture.Get<ITempFileCacheManager>().GetFileAsync(Guid.NewGuid().ToString("N")));
    }

    [Theory]
    [InlineData(9, true)]
    [InlineData(11, false)]
    public async Task A_file_expires_ten_minutes_after_it_was_set(int minutesLater, bool kept)
    {
        var token = Guid.NewGuid().ToString("N");
        await _fixture.Get<ITempFileCacheManager>().SetFileAsync(token, new byte[] { 1 });
        // The memory cache reads its clock from these (singleton) options on every access.
        var options = _fixture.Get<IOptions<MemoryDistributedCacheOptions>>().Value;
        // Nine minutes later the file is kept and eleven minutes later it is gone. The finally
        // block restores a null clock for later tests.
        options.Clock = new LaterClock(TimeSpan.FromMinutes(minutesLater));
        try { Assert.Equal(kept, await _fixture.Get<ITempFileCacheManager>().GetFileAsync(token) != null); }
        finally { options.Clock = null; }
    }
}
