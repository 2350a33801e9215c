namespace Zaltavan.School.Buildings;

/// <summary>
/// 楼宇状态
/// </summary>
public enum BuildingStatus
{
    Normal,
    Maintenance,
    Closed
}
