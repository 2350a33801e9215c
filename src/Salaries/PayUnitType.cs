namespace Zaltavan.School.Salaries;

/// <summary>
/// 薪资项目类型
/// </summary>
public enum PayUnitType
{
    Earning,
    Deduction
}
