/*
 * Domain service contract for bunks that checks for duplicates within a room, checks whether a
 * user is assigned, creates a room's bunks in a batch, and forms their serial numbers and names.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;
using Zaltavan.School;

namespace Zaltavan.School.Bunks
{
    public interface IBunkManager : IDomainService, ITransientDependency
    {
        /// <summary>
        /// 根据编号和名称，判断是否存在床铺
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="number"></param>
        /// <param name="name"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        Task<bool> IsExistingAsync(Guid? tenantId, string number, string name, Guid roomId);

        /// <summary>
        /// 用户是否已经指定了床铺
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<bool> IsUserAssignedAsync(Guid? tenantId, Guid userId);

        /// <summary>
        /// Takes both the room's name and its id, plus the number of bunks to create.
        /// </summary>
        Task BatchCreateBunksAsync(Guid? tenantId, string roomName, Guid roomId, int count);

        /// <summary>
        /// Synchronous, unlike the existence checks, and derives a number from a room name and an
        /// index.
        /// </summary>
        string GetNewSerialNumber(string roomName, int index);

        string GetBunkSerialName(int index);

        Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string number);
    }
}
