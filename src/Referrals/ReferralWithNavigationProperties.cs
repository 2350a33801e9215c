/*
 * Holds a referral together with its student, its identity user and its referral category as one
 * result object.
 */
using Zaltavan.School.Referrals;
using Volo.Abp.Identity;

namespace Zaltavan.School.Referrals
{
    public class ReferralWithNavigationProperties
    {
        public Referral Referral { get; set; }

        public Students.Student Student { get; set; }

        public IdentityUser AppUser { get; set; }

        public ReferralCategory ReferralCategory { get; set; }
        
    }
}
