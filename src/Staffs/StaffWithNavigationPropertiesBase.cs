/*
 * Abstract holder pairing a Staff with its identity user and Job; nothing here requires either to
 * be set.
 */
using Volo.Abp.Identity;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Staffs;

public abstract class StaffWithNavigationPropertiesBase
{
    public Staff Staff { get; set; }
    public IdentityUser AppUser { get; set; }
    public Job Job { get; set; }

    protected StaffWithNavigationPropertiesBase()
    {
    }
}
