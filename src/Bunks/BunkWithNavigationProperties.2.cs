using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks;

/// <summary>
/// Bunk joined with the room it belongs to.
/// </summary>
public class BunkWithNavigationProperties
{
    public Bunk Bunk { get; set; } = null!;
    public Room Room { get; set; } = null!;
}
