/*
 * Pairs a StaffAnnualCost with its Staff in one object; both stay null until assigned.
 */
namespace Zaltavan.School.Staffs;

public class StaffAnnualCostWithNavigationProperties
{
    public StaffAnnualCost StaffAnnualCost { get; set; }
    public Staff Staff { get; set; }


    public StaffAnnualCostWithNavigationProperties()
    {
    }

}
