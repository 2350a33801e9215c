/*
 * Stores byte contents under a token and reads them back; a read may return null.
 */
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Storage;

public interface ITempFileCacheManager : ITransientDependency
{
    Task SetFileAsync(string token, byte[] content);

    Task<byte[]?> GetFileAsync(string token);
}
