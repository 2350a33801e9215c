/*
 * Groups a StaffPayStructure with its Staff and PayStructure so they travel as one result; each
 * property stays null until assigned.
 */
using Volo.Abp.Identity;
using Zaltavan.School.Salaries;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Staffs;

public class StaffPayStructureWithNavigationProperties
{
    public StaffPayStructure StaffPayStructure { get; set; }
    public Staff Staff { get; set; }
    public PayStructure PayStructure { get; set; }


    public StaffPayStructureWithNavigationProperties()
    {
    }

}
