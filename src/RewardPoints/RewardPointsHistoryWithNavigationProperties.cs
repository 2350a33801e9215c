/*
 * Pairs a points history record with its IdentityUser; null! only silences nullable warnings until
 * assigned.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsHistoryWithNavigationProperties
{
    public RewardPointsHistory RewardPointsHistory { get; set; } = null!;
    
    public IdentityUser AppUser { get; set; } = null!;
}
