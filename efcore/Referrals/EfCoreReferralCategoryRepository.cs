/*
 * Reads ReferralCategory rows filtered by text, referral type, active flag and display-order
 * range, returning either a sorted page or a total. ApplyFilter is the single place where the
 * criteria are defined, and GetListAsync and GetCountAsync both pass it the same arguments.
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

public class EfCoreReferralCategoryRepository : EfCoreRepository<SchoolDbContext, ReferralCategory, Guid>, IReferralCategoryRepository
{
    public EfCoreReferralCategoryRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Every criterion defaults to null, so a call with no arguments returns every category in the
    /// default order.
    /// </summary>
    public virtual async Task<List<ReferralCategory>> GetListAsync(string? filterText = null, string? name = null, string? alias = null, string? displayName = null, string? code = null, string? description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Paging follows sorting, so skipCount counts rows in a fixed order. The default sort is
        // newest first, then Id.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, alias, displayName, code, description, referralType, isActive, displayOrderMin, displayOrderMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? alias = null, string? displayName = null, string? code = null, string? description = null, ReferralType? referralType = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default)
    {
        // Filters only, so the count covers every matching row whatever paging arguments the list
        // call uses.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, alias, displayName, code, description, referralType, isActive, displayOrderMin, displayOrderMax).LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<ReferralCategory> ApplyFilter(IQueryable<ReferralCategory> query, string? filterText, string? name, string? alias, string? displayName, string? code, string? description, ReferralType? referralType, bool? isActive, int? displayOrderMin, int? displayOrderMax)
    {
        // filterText searches five text columns with OR: a category matches if any of Name, Alias,
        // DisplayName, Code or Description contains it. Each field filter, the ReferralType and
        // IsActive equality checks, and the inclusive display-order bounds add AND clauses only
        // when given. Passing isActive true with referralType set keeps only the active categories
        // of that type.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Alias.Contains(filterText) || e.DisplayName.Contains(filterText) || e.Code.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(alias), e => e.Alias.Contains(alias))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(!string.IsNullOrWhiteSpace(code), e => e.Code.Contains(code))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(referralType.HasValue, e => e.ReferralType == referralType)
            .WhereIf(isActive.HasValue, e => e.IsActive == isActive)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
