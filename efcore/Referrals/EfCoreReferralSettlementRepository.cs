/*
 * Reads referral settlements, either alone or each paired with the referral it belongs to. Every
 * query starts at the settlement table and passes through ApplyFilter. The navigation variants
 * then left-join the referral through GetQueryForNavigationPropertiesAsync, and the list methods
 * sort by a dynamic string before paging. GetCountAsync applies the same filters without the join
 * or paging, so it counts the settlements that the navigation list pages through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.EntityFrameworkCore;

namespace Zaltavan.School.Referrals;

public class EfCoreReferralSettlementRepository : EfCoreRepository<SchoolDbContext, ReferralSettlement, Guid>, IReferralSettlementRepository
{
    public EfCoreReferralSettlementRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Returns the settlement with the given id and its referral, or null when no settlement has
    /// that id; the id filter is applied before the join, so only that row is joined.
    /// </summary>
    public virtual async Task<ReferralSettlementWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    /// <summary>
    /// Returns one page of filtered settlements with their referral; with the defaults of skipCount
    /// 0 and maxResultCount int.MaxValue, the page holds every match.
    /// </summary>
    public virtual async Task<List<ReferralSettlementWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? settlementNumber = null, decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null, PaymentStatus? paymentState = null, Guid? paymentMethodId = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, string? description = null, Guid? referralId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, settlementNumber, settlementAmountMin, settlementAmountMax, refundedAmountMin, refundedAmountMax, paymentState, paymentMethodId, paidTimeMin, paidTimeMax, description, referralId);
        // Sort keys run against the joined shape and need the ReferralSettlement prefix, e.g.
        // "ReferralSettlement.PaidTime desc". The Id after CreationTime gives equal timestamps a
        // fixed order, so consecutive pages do not overlap.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ReferralSettlement.CreationTime desc, ReferralSettlement.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Takes no referral id, so ApplyFilter's null default leaves that filter off; its sort keys
    /// are unprefixed settlement properties.
    /// </summary>
    public virtual async Task<List<ReferralSettlement>> GetListAsync(string? filterText = null, string? settlementNumber = null, decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null, PaymentStatus? paymentState = null, Guid? paymentMethodId = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, string? description = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, settlementNumber, settlementAmountMin, settlementAmountMax, refundedAmountMin, refundedAmountMax, paymentState, paymentMethodId, paidTimeMin, paidTimeMax, description)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? settlementNumber = null, decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null, PaymentStatus? paymentState = null, Guid? paymentMethodId = null, DateTime? paidTimeMin = null, DateTime? paidTimeMax = null, string? description = null, Guid? referralId = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, settlementNumber, settlementAmountMin, settlementAmountMax, refundedAmountMin, refundedAmountMax, paymentState, paymentMethodId, paidTimeMin, paidTimeMax, description, referralId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The group join followed by DefaultIfEmpty makes a left join, so a settlement whose
    /// ReferralId matches no referral is still returned, with Referral set to null.
    /// </summary>
    protected virtual async Task<IQueryable<ReferralSettlementWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<ReferralSettlement> query)
    {
        var dbContext = await GetDbContextAsync();
        return from x in query
               join referral in dbContext.Set<Referral>() on x.ReferralId equals referral.Id into referrals
               from referral in referrals.DefaultIfEmpty()
               select new ReferralSettlementWithNavigationProperties { ReferralSettlement = x, Referral = referral };
    }

    /// <summary>
    /// Each WhereIf adds its condition only when that filter is supplied, and all added conditions
    /// must hold. Amount and paid-time bounds are inclusive: settlementAmountMin 100 with
    /// settlementAmountMax 500 keeps settlements of 100 through 500, and a min above its max
    /// returns nothing.
    /// </summary>
    protected virtual IQueryable<ReferralSettlement> ApplyFilter(IQueryable<ReferralSettlement> query, string? filterText, string? settlementNumber, decimal? settlementAmountMin, decimal? settlementAmountMax, decimal? refundedAmountMin, decimal? refundedAmountMax, PaymentStatus? paymentState, Guid? paymentMethodId, DateTime? paidTimeMin, DateTime? paidTimeMax, string? description, Guid? referralId = null)
    {
        // filterText matches when either SettlementNumber or Description contains it;
        // settlementNumber and description each narrow their own column on top of that.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.SettlementNumber.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(settlementNumber), e => e.SettlementNumber.Contains(settlementNumber))
            .WhereIf(settlementAmountMin.HasValue, e => e.SettlementAmount >= settlementAmountMin.Value)
            .WhereIf(settlementAmountMax.HasValue, e => e.SettlementAmount <= settlementAmountMax.Value)
            .WhereIf(refundedAmountMin.HasValue, e => e.RefundedAmount >= refundedAmountMin.Value)
            .WhereIf(refundedAmountMax.HasValue, e => e.RefundedAmount <= refundedAmountMax.Value)
            .WhereIf(paymentState.HasValue, e => e.PaymentState == paymentState)
            .WhereIf(paymentMethodId.HasValue, e => e.PaymentMethodId == paymentMethodId)
            .WhereIf(paidTimeMin.HasValue, e => e.PaidTime >= paidTimeMin.Value)
            .WhereIf(paidTimeMax.HasValue, e => e.PaidTime <= paidTimeMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(referralId.HasValue, e => e.ReferralId == referralId);
    }
}
