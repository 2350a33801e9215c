/*
 * Concrete subclass that adds no members, so the base shape can be instantiated.
 */
namespace Zaltavan.School.Students
{
    public class StudentWithNavigationProperties : StudentWithNavigationPropertiesBase
    {
    }
}
