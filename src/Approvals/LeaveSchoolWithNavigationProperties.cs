/*
 * Pairs a LeaveSchool with its Student so both travel as one result.
 */
using Zaltavan.School.Students;

namespace Zaltavan.School.Approvals;

public class LeaveSchoolWithNavigationProperties
{
    public LeaveSchool LeaveSchool { get; set; }
    public Student Student { get; set; }
}
