using Volo.Abp.Identity;
using Zaltavan.School.Students;

namespace Zaltavan.School.Follows;

/// <summary>
/// Read model joining a follow-up with its way, status, student and app user.
/// </summary>
public class FollowWithNavigationProperties
{
    public Follow Follow { get; set; }
    public FollowUpWay FollowUpWay { get; set; }
    public FollowStatus FollowStatus { get; set; }
    public Student Student { get; set; }
    public IdentityUser AppUser { get; set; }
}
