namespace Zaltavan.School.Contacts;

/// <summary>
/// 联系人类型
/// </summary>
public enum ContactPersonType
{
    Father,
    Mother,
    Guardian,
    Others
}
