/*
 * Contract that counts the bunks in use in one room, scoped by tenant.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Rooms;

public interface IRoomManager
{
    Task<int> GetRoomBunkInUseCountAsync(Guid? tenantId, Guid roomId);
}
