/*
 * A read model that pairs an approver entry with the ABP identity user held in AppUser.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Approvals;

public class ApproverWithNavigationProperties
{
    public Approver Approver { get; set; }
    public IdentityUser AppUser { get; set; }
}
