/*
 * Bundles a pay item with its related salary and pay unit in one object.
 */
namespace Zaltavan.School.Salaries
{
    public class PayItemWithNavigationProperties
    {
        public PayItem PayItem { get; set; }

        public Salary Salary { get; set; }

        public PayUnit PayUnit { get; set; }
    }
}
