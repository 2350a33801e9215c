using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    /// <summary>
    /// Bunk rules: duplicate checks, batch creation and serial number parsing.
    /// </summary>
    public class BunkManager : DomainService, IBunkManager
    {
        private readonly IBunkRepository _bunkRepository;
        private readonly IRoomRepository _roomRepository;

        public BunkManager(IBunkRepository bunkRepository, IRoomRepository roomRepository)
        {
            _bunkRepository = bunkRepository;
            _roomRepository = roomRepository;
        }

        public async Task<bool> IsExistingAsync(Guid? tenantId, string number, string name, Guid roomId)
        {
            // The tenantId argument is not used in this query; a bunk counts as a duplicate only
            // if number, name and room all match.
            var bunk = await _bunkRepository.ExistsAsync(b => b.Number == number && b.Name == name && b.RoomId == roomId);

            return bunk;
        }

        public async Task<bool> IsUserAssignedAsync(Guid? tenantId, Guid userId)
        {
            // True if any bunk is linked to this user; tenantId is not used in the query.
            var bunk = await _bunkRepository.ExistsAsync(b => b.UserId == userId);

            return bunk;
        }

        /// <summary>
        /// Creates count bunks numbered from 1, each saved as soon as it is built. A duplicate
        /// throws partway through, so the earlier bunks may already be stored unless the caller's
        /// unit of work rolls them back. A count of zero or less creates nothing.
        /// </summary>
        public async Task BatchCreateBunksAsync(Guid? tenantId, string roomName, Guid roomId, int count)
        {
            for (int i = 1; i <= count; i++)
            {
                var number = GetNewSerialNumber(roomName, i);
                // The check runs before each insert, so the same clash cannot be inserted twice in
                // one batch.
                if (await IsExistingAsync(tenantId, number, GetBunkSerialName(i), roomId))
                {
                    throw new BusinessException(SchoolErrorCodes.ExistsInSameTenant);
                }

                var bunk = new Bunk
                {
                    Number = number,
                    Name = GetBunkSerialName(i),
                    Description = null,
                    UserId = null,
                    StudentId = null,
                    StaffId = null,
                    State = BunkStatus.NotAssigned,
                    CheckinTime = null,
                    CheckoutTime = null,
                    RoomId = roomId,
                    TenantId = tenantId,
                };

                // Saving right away lets the next duplicate check see this bunk.
                await _bunkRepository.InsertAsync(bunk, true);
            }
        }

        /// <summary>
        /// Example: room "A101" with index 3 gives "A101_03床".
        /// </summary>
        public string GetNewSerialNumber(string roomName, int index)
        {
            return $"{roomName}_{GetBunkSerialName(index)}";
        }

        public string GetBunkSerialName(int index)
        {
            // Pads to two digits: 3 becomes "03床" and 12 becomes "12床"; 100 or more is not padded.
            return $"{index.ToString("D2")}床";
        }

        /// <summary>
        /// Only checks that the room prefix exists. It does not look for the bunk itself, so true
        /// means "parses to a known room".
        /// </summary>
        public async Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string number)
        {
            // Empty segments are dropped, so a double underscore or a leading or trailing one
            // collapses.
            var numbers = number.Split('_', StringSplitOptions.RemoveEmptyEntries);
            // A value with no room part, such as "03床", is reported as not existing.
            if (numbers.Length <= 1)
            {
                return false;
            }

            // Room names may themselves contain underscores; only the last segment is treated as
            // the bunk name. Example: "B_2_01床" gives room "B_2".
            var roomNumber = string.Join('_', numbers.Take(numbers.Length - 1));
            var room = await _roomRepository.FindByNumberAsync(tenantId, roomNumber);
            if (room == null)
            {
                return false;
            }

            return true;
        }
    }
}
