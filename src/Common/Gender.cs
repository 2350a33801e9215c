namespace Zaltavan.School.Common;

/// <summary>
/// 性别; the value is the gender digit of a student serial number
/// </summary>
public enum Gender
{
    Unknown,
    Male,
    Female
}
