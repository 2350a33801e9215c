namespace Zaltavan.School.Buildings;

/// <summary>
/// 楼宇用途
/// </summary>
public enum BuildingUsageType
{
    Dormitory,
    Teaching,
    Office,
    Others
}
