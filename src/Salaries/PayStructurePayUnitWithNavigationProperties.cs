/*
 * Bundles a pay structure–pay unit join row with the pay unit and the pay structure it links.
 */
namespace Zaltavan.School.Salaries
{
    public class PayStructurePayUnitWithNavigationProperties
    {
        public PayStructurePayUnit PayStructurePayUnit { get; set; }

        public PayUnit PayUnit { get; set; }

        public PayStructure PayStructure { get; set; }
    }
}
