namespace Zaltavan.School.Rooms;

/// <summary>
/// 房间用途
/// </summary>
public enum RoomUsageType
{
    Dormitory,
    Classroom,
    Office,
    Others
}
