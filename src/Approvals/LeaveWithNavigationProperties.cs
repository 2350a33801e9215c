/*
 * Bundles a Leave with the applicant's IdentityUser and an actual duration value.
 */
using Zaltavan.School.Students;
using Volo.Abp.Identity;

namespace Zaltavan.School.Approvals;

public class LeaveWithNavigationProperties
{
    public Leave Leave { get; set; }
    public double ActualDuration { get; set; }
    public IdentityUser AppUser { get; set; }
}
