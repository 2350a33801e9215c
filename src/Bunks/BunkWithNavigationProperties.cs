/*
 * Holds a bunk together with a room, so both can be read as one result.
 */
using System.Text.Json.Nodes;
using Volo.Abp.Domain.Entities;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public class BunkWithNavigationProperties
    {
        public Bunk Bunk { get; set; }
        public Room Room { get; set; }
    }
}
