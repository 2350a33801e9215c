/*
 * Converts a delay amount given in a RewardPointsActivatingDelayPeriod unit into a number of
 * hours.
 */
using System;

using Volo.Abp.Guids;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

using Zaltavan.Core;

namespace Zaltavan.School.RewardPoints
{
    public static class RewardPointsActivatingDelayPeriodExtensions {
        public static int ToHours(this RewardPointsActivatingDelayPeriod period, int value) {
            switch (period) {
                case RewardPointsActivatingDelayPeriod.Hour:
                    return value;
                case RewardPointsActivatingDelayPeriod.Day:
                    // Day scales by 24, so a value of 3 yields 72 hours; any period value not
                    // listed here throws.
                    return value*24;
                default:
                    throw new ArgumentOutOfRangeException(nameof(period));
            }
        }
    }
}
