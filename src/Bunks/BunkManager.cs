using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Services;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;
using Zaltavan.School.Rooms;
using System.Collections.Generic;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Bunks;

/// <summary>
/// Bed lookups and bulk creation, each run under the tenant passed in rather than the ambient one.
/// </summary>
public class BunkManager : DomainService, IBunkManager
{
    private readonly IBunkRepository _bunkRepository;

    public BunkManager(IBunkRepository bunkRepository)
    {
        _bunkRepository = bunkRepository;
    }

    [UnitOfWork]
    public virtual async Task<bool> IsExistingAsync(Guid? tenantId, string number, string name, Guid roomId)
    {
        // The using block restores the previous tenant on exit, even when the query throws.
        using (CurrentTenant.Change(tenantId))
        {
            // Matches only when number, name and room all match.
            var queryable = (await _bunkRepository.GetQueryableAsync()).Where(b => b.Number == number && b.Name == name && b.RoomId == roomId);
            if (await AsyncExecuter.CountAsync(queryable) > 0)
            {
                return true;
            }
            return false;
        }
    }

    [UnitOfWork]
    public virtual async Task<bool> IsUserAssignedAsync(Guid? tenantId, Guid userId)
    {
        using (CurrentTenant.Change(tenantId))
        {
            var queryable = (await _bunkRepository.GetQueryableAsync()).Where(b => b.UserId == userId);
            if (await AsyncExecuter.CountAsync(queryable) > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Builds a bed number from the room name and position, for example room "301" with index 3
    /// gives "301-B2".
    /// </summary>
    public virtual string GetNewSerialNumber(string roomName, int index)
    {
        string room = roomName;
        string serialName = string.Empty;
        // Only indexes 0 to 9 get distinct labels; any other index, negative included, gives "X",
        // so larger rooms get duplicate numbers.
        switch (index)
        {
            case 0:
                serialName = "A1";
                break;
            case 1:
                serialName = "A2";
                break;
            case 2:
                serialName = "B1";
                break;
            case 3:
                serialName = "B2";
                break;
            case 4:
                serialName = "C1";
                break;
            case 5:
                serialName = "C2";
                break;
            case 6:
                serialName = "D1";
                break;
            case 7:
                serialName = "D2";
                break;
            case 8:
                serialName = "E1";
                break;
            case 9:
                serialName = "E2";
                break;
            default:
                serialName = "X";
                break;
        }
        return room + "-" + serialName;
    }

    /// <summary>
    /// Same labels as GetNewSerialNumber without the room prefix; index 4 gives "C1".
    /// </summary>
    public virtual string GetBunkSerialName(int index)
    {
        string serialName = string.Empty;
        switch (index)
        {
            case 0:
                serialName = "A1";
                break;
            case 1:
                serialName = "A2";
                break;
            case 2:
                serialName = "B1";
                break;
            case 3:
                serialName = "B2";
                break;
            case 4:
                serialName = "C1";
                break;
            case 5:
                serialName = "C2";
                break;
            case 6:
                serialName = "D1";
                break;
            case 7:
                serialName = "D2";
                break;
            case 8:
                serialName = "E1";
                break;
            case 9:
                serialName = "E2";
                break;
            default:
                serialName = "X";
                break;
        }
        return serialName;
    }

    [UnitOfWork]
    public virtual async Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string number)
    {
        using (CurrentTenant.Change(tenantId))
        {
            var queryable = (await _bunkRepository.GetQueryableAsync()).Where(b => b.Number == number);
            if (await AsyncExecuter.CountAsync(queryable) > 0)
            {
                return true;
            }
            return false;
        }
    }

    [UnitOfWork]
    public virtual async Task BatchCreateBunksAsync(Guid? tenantId, string roomName, Guid roomId, int count)
    {
        // Nothing here checks for beds already in the room, so calling this twice duplicates
        // numbers.
        using (CurrentTenant.Change(tenantId))
        {
            List<Bunk> bunks = new List<Bunk>();
            for (int i = 0; i < count; i++)
            {
                var bunk = new Bunk(
                    GuidGenerator.Create(),
                    number: GetNewSerialNumber(roomName, i),
                    name: GetBunkSerialName(i),
                    description: GetNewSerialNumber(roomName, i),
                    state: BunkStatus.Normal
                );
                // Set explicitly so the rows carry the target tenant whatever the ambient tenant
                // was.
                bunk.TenantId = tenantId;
                bunk.RoomId = roomId;
                bunks.Add(bunk);
            }
            // autoSave writes at once so the rows exist before the unit of work completes.
            await _bunkRepository.InsertManyAsync(bunks, autoSave: true);
        }
    }
}
