/*
 * A domain service for bunk numbering and existence checks. A serial number is the room name, an
 * underscore, a two-digit index and the 床 suffix. BatchCreateBunksAsync builds these numbers with
 * GetNewSerialNumber and GetBunkSerialName, checks each one with IsExistingAsync and inserts the
 * bunk. Each query method switches to the given tenant for its duration, so lookups see only that
 * tenant's rows.
 */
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

public class BunkManager : DomainService, IBunkManager
{
    private readonly IBunkRepository _bunkRepository;
    private readonly IRoomRepository _roomRepository;

    public BunkManager(IBunkRepository bunkRepository, IRoomRepository roomRepository)
    {
        _bunkRepository = bunkRepository;
        _roomRepository = roomRepository;
    }

    /// <summary>
    /// The method is virtual so that ABP's interceptor can wrap the call in a unit of work.
    /// </summary>
    [UnitOfWork]
    public virtual async Task<bool> IsExistingAsync(Guid? tenantId, string number, string name, Guid roomId)
    {
        // The previous tenant is restored when the using block ends, even if the query throws.
        using (CurrentTenant.Change(tenantId))
        {
            // Number, name and room must all match, so the same number in another room does not
            // count.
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
            // Only UserId is compared; StudentId and StaffId are ignored.
            var queryable = (await _bunkRepository.GetQueryableAsync()).Where(b => b.UserId == userId);
            if (await AsyncExecuter.CountAsync(queryable) > 0)
            {
                return true;
            }
            return false;
        }
    }

    public virtual string GetNewSerialNumber(string roomName, int index)
    {
        // Example: room "A101" with index 3 gives "A101_03床".
        return $"{roomName}_{GetBunkSerialName(index)}";
    }

    public virtual string GetBunkSerialName(int index)
    {
        // D2 pads to at least two digits: 3 becomes "03", while 12 and 123 stay as they are.
        return $"{index.ToString("D2")}床";
    }

    /// <summary>
    /// Only checks that the room prefix names a room (Room.Name); it does not look for the bunk
    /// itself. Room names may contain underscores: "B_2_01床" gives room "B_2".
    /// </summary>
    [UnitOfWork]
    public virtual async Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string number)
    {
        // Empty pieces are dropped, so "B__2_01床" yields room "B_2", and "A101_" yields a single
        // piece and returns false.
        var numbers = number.Split('_', StringSplitOptions.RemoveEmptyEntries);
        if (numbers.Length <= 1)
        {
            return false;
        }
        var roomName = string.Join('_', numbers.Take(numbers.Length - 1));
        using (CurrentTenant.Change(tenantId))
        {
            var queryable = (await _roomRepository.GetQueryableAsync()).Where(r => r.Name == roomName);
            return await AsyncExecuter.CountAsync(queryable) > 0;
        }
    }

    /// <summary>
    /// Creates count bunks numbered from 1, each saved as soon as it is built so the next
    /// duplicate check sees it. A duplicate throws partway through.
    /// </summary>
    [UnitOfWork]
    public virtual async Task BatchCreateBunksAsync(Guid? tenantId, string roomName, Guid roomId, int count)
    {
        using (CurrentTenant.Change(tenantId))
        {
            // A count of zero or less creates nothing.
            for (int i = 1; i <= count; i++)
            {
                var number = GetNewSerialNumber(roomName, i);
                if (await IsExistingAsync(tenantId, number, GetBunkSerialName(i), roomId))
                {
                    throw new BusinessException(SchoolErrorCodes.ExistsInSameTenant);
                }
                var bunk = new Bunk(
                    GuidGenerator.Create(),
                    number: number,
                    name: GetBunkSerialName(i),
                    description: null,
                    state: BunkStatus.NotAssigned
                );
                // TenantId and RoomId are set here because the Bunk constructor does not take
                // them.
                bunk.TenantId = tenantId;
                bunk.RoomId = roomId;
                await _bunkRepository.InsertAsync(bunk, autoSave: true);
            }
        }
    }
}
