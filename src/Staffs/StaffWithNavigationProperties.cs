/*
 * Concrete type over StaffWithNavigationPropertiesBase that adds no members.
 */
using Volo.Abp.Identity;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Staffs;

public class StaffWithNavigationProperties : StaffWithNavigationPropertiesBase
{

    public StaffWithNavigationProperties()
    {
    }

}
