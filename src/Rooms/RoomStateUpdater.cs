/*
 * Keeps a room's occupancy state in step with its bunks when a bunk's user changes. It counts the
 * room's occupied, in-use bunks through IRoomManager and then marks the room vacant or occupied.
 * Each event runs in its own new unit of work under the event's tenant, and room changes are
 * written only when that unit completes.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;
using Microsoft.Extensions.Logging;
using Zaltavan.School.Bunks;

namespace Zaltavan.School.Rooms
{
    public class RoomStateUpdater : IDistributedEventHandler<BunkUserChangedEto>, ITransientDependency
    {
        private readonly IRoomRepository _roomRepository;
        private readonly IRoomManager _roomManager;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly ICurrentTenant _currentTenant;
        private readonly ILogger _logger;

        public RoomStateUpdater(
            IRoomRepository roomRepository,
            IRoomManager roomManager,
            IUnitOfWorkManager unitOfWorkManager,
            ICurrentTenant currentTenant,
            ILogger<RoomStateUpdater> logger)
        {
            _roomRepository = roomRepository;
            _roomManager = roomManager;
            _unitOfWorkManager = unitOfWorkManager;
            _currentTenant = currentTenant;
            _logger = logger;
        }

        public virtual async Task HandleEventAsync(BunkUserChangedEto eventData)
        {
            // requiresNew gives this handler its own unit of work, so its changes commit apart
            // from any surrounding one. Without the CompleteAsync call below, the pending room
            // update is not saved.
            using (var uow = _unitOfWorkManager.Begin(requiresNew: true))
            {
                using (_currentTenant.Change(eventData.TenantId))
                {
                    var inUseBunkCount = await _roomManager.GetRoomBunkInUseCountAsync(eventData.TenantId, eventData.RoomId);

                    // With zero occupied bunks the room is set to Vacant whatever its current
                    // state, including states other than Occupied.
                    if (inUseBunkCount == 0)
                    {
                        var room = await _roomRepository.GetAsync(eventData.RoomId);
                        room.State = RoomStatus.Vacant;
                        await _roomRepository.UpdateAsync(room, autoSave: false);

                        _logger.LogInformation(
                            $"Tenant {eventData.TenantId}, update a room state by { nameof(BunkUserChangedEto) }  for {room.Name} with {RoomStatus.Vacant}  on {DateTime.Now}");
                    }
                    if (inUseBunkCount > 0) 
                    {
                        var room = await _roomRepository.GetAsync(eventData.RoomId);
                        // Only a Vacant room is promoted to Occupied, and any other state is kept.
                        // For example, a room with 2 occupied bunks in a non-Vacant state is left
                        // untouched.
                        if (room.State == RoomStatus.Vacant)
                        {
                            room.State = RoomStatus.Occupied;
                            await _roomRepository.UpdateAsync(room, autoSave: false);

                            _logger.LogInformation(
                                $"Tenant {eventData.TenantId}, update a room state by { nameof(BunkUserChangedEto) }  for {room.Name} with {RoomStatus.Occupied}  on {DateTime.Now}");
                        }
                    }

                    await uow.CompleteAsync();
                }
            }
        }
    }
}
