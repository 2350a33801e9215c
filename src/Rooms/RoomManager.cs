/*
 * Counts, under a given tenant, the bunks of one room that are in use and assigned to a user,
 * student or staff member.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Volo.Abp;
using Volo.Abp.Guids;
using Volo.Abp.Uow;
using Volo.Abp.Domain.Services;

using Zaltavan.School.Bunks;
using Microsoft.Extensions.Logging;

namespace Zaltavan.School.Rooms
{
    public class RoomManager : DomainService, IRoomManager
    {
        private readonly IRoomRepository _roomRepository;
        private readonly IBunkRepository _bunkRepository;
        public RoomManager(
            IRoomRepository roomRepository,
            IBunkRepository bunkRepository)
        {
            _roomRepository = roomRepository;
            _bunkRepository = bunkRepository;
        }

        [UnitOfWork]
        public virtual async Task<int> GetRoomBunkInUseCountAsync(
            Guid? tenantId, Guid roomId)
        {
            // The query runs under tenantId, so the tenant filter applies to that tenant. A null
            // tenantId clears the current tenant for the query.
            using (CurrentTenant.Change(tenantId))
            {
                var queryable = await _bunkRepository.GetQueryableAsync();

                // A bunk counts only if all three conditions hold: at least one occupant id is
                // set, its state is Using, and its room matches. A Using bunk with no occupant is
                // excluded.
                queryable = queryable
                    .Where(b => (b.UserId.HasValue || b.StudentId.HasValue || b.StaffId.HasValue)
                    && b.State == BunkStatus.Using
                    && b.RoomId == roomId);

                return await AsyncExecuter.CountAsync(queryable);
            }
        }
    }
}
