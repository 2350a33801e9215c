/*
 * Bundles a pay unit with its optional category in one object.
 */
namespace Zaltavan.School.Salaries
{
    public class PayUnitWithNavigationProperties
    {
        public PayUnit PayUnit { get; set; }

        public PayUnitCategory PayUnitCategory { get; set; }
    }
}
