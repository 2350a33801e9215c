/*
 * Pairs a leave change with its leave request for query results.
 */
namespace Zaltavan.School.Approvals;

public class LeaveChangeWithNavigationProperties
{
    public LeaveChange LeaveChange { get; set; }
    
    public Leave Leave { get; set; }
    
}
