namespace Zaltavan.School.Terms;

/// <summary>
/// 学期类型
/// </summary>
public enum TermType
{
    Semester,
    Quarter,
    Others
}
