namespace Zaltavan.School.Localization;

/// <summary>
/// Localization resource of the school texts (Localization/School/*.json).
/// </summary>
public class SchoolResource
{
}
