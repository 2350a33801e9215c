using System;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.Students;

/// <summary>
/// A student on leave together with the newest leave request and the due date it was checked at.
/// </summary>
public class LeaveState
{
    public Student Student { get; set; }
    public Leave Leave { get; set; }
    public DateTime EndTime { get; set; }
    public bool IsAvailable { get; set; }
}
