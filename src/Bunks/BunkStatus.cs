namespace Zaltavan.School.Bunks;

/// <summary>
/// 床铺状态. Using marks an occupied bed (RoomManager counts it); NotAssigned is a new bed without
/// an occupant; InUse is a bed in service again after its occupant left school.
/// </summary>
public enum BunkStatus
{
    Normal,
    NotAssigned,
    Using,
    InUse
}
