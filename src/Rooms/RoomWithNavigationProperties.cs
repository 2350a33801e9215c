/*
 * Pairs a room with its related building for query results.
 */
using Zaltavan.School.Buildings;

namespace Zaltavan.School.Rooms
{
    public class RoomWithNavigationProperties
    {
        public Room Room { get; set; }

        public Building Building { get; set; }
    }
}
