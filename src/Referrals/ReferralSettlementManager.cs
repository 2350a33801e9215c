/*
 * Domain service that issues settlement serial numbers and totals settled amounts, with every
 * method switching to the given tenant for its queries. GetNewSerialNumber builds a prefix from
 * the referral category code plus the current year and month. It continues the sequence of the
 * most recently created settlement and calls IsExistingSerialNumber until it reaches an unused
 * number. GetReferralCumulativeSettlementAmountAsync is what ReferralSettlementStateUpdater calls
 * to get the completed total for a referral.
 */
using System.Linq;
using System.Threading.Tasks;
using Zaltavan.School.Referrals;
using Volo.Abp.Domain.Repositories;
using JetBrains.Annotations;
using System;
using Volo.Abp.Domain.Services;
using Volo.Abp.Guids;
using Volo.Abp;
using Zaltavan.Core;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;
using Microsoft.Extensions.Configuration;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Linq;
 
namespace Zaltavan.School.Referrals;

public class ReferralSettlementManager : DomainService, IReferralSettlementManager
{
    private readonly IReferralSettlementRepository _referralSettlementRepository;
    private readonly IReferralCategoryRepository _referralCategoryRepository;

    public ReferralSettlementManager(
        IReferralSettlementRepository referralSettlementRepository, 
        IReferralCategoryRepository referralCategoryRepository) 
    {
        _referralSettlementRepository = referralSettlementRepository;
        _referralCategoryRepository = referralCategoryRepository;
    }
    /// <summary>
    /// Throws UserFriendlyException when the category id is null or matches no category; otherwise
    /// it returns category code, year-month prefix and a seven-digit sequence joined together.
    /// </summary>
    [UnitOfWork]
    public virtual async Task<string> GetNewSerialNumber(Guid? tenantId, [CanBeNull] Guid? referralCategoryId)
    {
        if(referralCategoryId is null)
        {
            throw new UserFriendlyException("The referral category id is null");
        }
        // Queries inside this block run under tenantId, and the previous tenant is restored when
        // the scope is disposed.
        using (CurrentTenant.Change(tenantId))
        {
            string newSN = string.Empty;


            ReferralCategory referralCategory = await _referralCategoryRepository.FirstOrDefaultAsync(c => c.Id == referralCategoryId.Value);
            if (referralCategory is null)
            {
                throw new UserFriendlyException("There is no referral category with id " + referralCategoryId);
            }
            string categoryCode = referralCategory.Code;
            string datePrefix = CommonHelper.FillZero(Clock.Now.Year, 4) + CommonHelper.FillZero(Clock.Now.Month, 2);
            string snPrefix = categoryCode + datePrefix;


            // The base of the sequence is the most recently created settlement with a non-blank
            // number, taken across every category of the tenant rather than only this one.
            var queryable = await _referralSettlementRepository.GetQueryableAsync();
            queryable = queryable.Where(x => !string.IsNullOrWhiteSpace(x.SettlementNumber));

            queryable = queryable.OrderByDescending(x => x.CreationTime);
            var lastSettlement = await AsyncExecuter.FirstOrDefaultAsync(queryable);

            if (lastSettlement is not null)
            {
                var sn = lastSettlement.SettlementNumber;
                if (!string.IsNullOrEmpty(sn))
                {
                    // The sequence is the last seven characters. int.Parse throws if they are not
                    // digits, and Substring throws if the stored number is shorter than seven
                    // characters.
                    int number = int.Parse(sn.Substring(sn.Length - 7, 7));
                    // The six characters following the current category code's length are compared
                    // with this month's prefix. A mismatch restarts the sequence, so the first
                    // number of a new month ends in 0000001.
                    if (sn.Substring(categoryCode.Length, 6) != datePrefix)
                    {
                        number = 0;
                    }
                    newSN = snPrefix + CommonHelper.FillZero(number + 1, 7);
                    // Example: the last number ends in 0000041 in the same month, so the candidate
                    // ends in 0000042. If that one exists, 0000043 is tried, and so on, with one
                    // count query per probe.
                    while (await IsExistingSerialNumber(tenantId, newSN))
                    {
                        number++;
                        newSN = snPrefix + CommonHelper.FillZero(number + 1, 7);
                    }
                }
                else
                {
                    newSN = snPrefix + CommonHelper.FillZero(1, 7);
                }
            }
            else
            {
                // No earlier settlement exists, so the sequence starts at one.
                newSN = snPrefix + CommonHelper.FillZero(1, 7);
            }
            return newSN;
        }
    }


    [UnitOfWork]
    public virtual async Task<bool> IsExistingSerialNumber(Guid? tenantId, string serialNumber)
    {
        using (CurrentTenant.Change(tenantId))
        {

            // The serial number is the only non-null filter argument, and any count above zero
            // means the number is taken.
            long count = await _referralSettlementRepository.GetCountAsync(
                 null,
                 serialNumber,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null);
            if (count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Sums SettlementAmount over the referral's settlements whose PaymentState is Completed, so
    /// other payment states add nothing. A null sum is returned as zero.
    /// </summary>
    [UnitOfWork]
    public virtual async Task<decimal> GetReferralCumulativeSettlementAmountAsync(Guid? tenantId, Guid referralId)
    {
        using (CurrentTenant.Change(tenantId))
        {
            var queryable = await _referralSettlementRepository.GetQueryableAsync();
            queryable = queryable.Where(x => x.ReferralId == referralId && x.PaymentState == PaymentStatus.Completed);
            var settledAmount = await AsyncExecuter.SumAsync(queryable, x => x.SettlementAmount);

            return settledAmount != null ? (decimal)settledAmount : decimal.Zero;
        }
    }
}
