/*
 * Pairs a salary with its staff member and pay structure for query results.
 */
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Salaries
{
    public class SalaryWithNavigationProperties
    {
        public Salary Salary { get; set; }

        public Staff Staff { get; set; }

        public PayStructure PayStructure { get; set; }
    }
}
