/*
 * Reads referrals from the database, either alone or each paired with its linked student, identity
 * user and referral category. Each public query starts from the repository's queryable and narrows
 * it through ApplyFilter. When related records are wanted, the narrowed query goes to
 * GetQueryForNavigationPropertiesAsync for left joins, and is then sorted and paged. Filtering
 * always runs on the referral table before any join, so the same arguments select the same
 * referrals whether or not related records are loaded. Nothing reaches the database until an async
 * terminal call such as ToListAsync.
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
using Volo.Abp.Identity;
using Zaltavan.School.Students;

namespace Zaltavan.School.Referrals;

/// <summary>
/// Builds on the framework's generic EF Core repository, which supplies the GetQueryableAsync and
/// GetDbContextAsync calls used by every query below.
/// </summary>
public class EfCoreReferralRepository : EfCoreRepository<SchoolDbContext, Referral, Guid>, IReferralRepository
{
    public EfCoreReferralRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Returns the referral with the given id together with its related records, or null when no
    /// referral has that id, because FirstOrDefaultAsync yields the default for an empty result.
    /// </summary>
    public virtual async Task<ReferralWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    /// <summary>
    /// Returns one page of filtered referrals with related records; maxResultCount defaults to
    /// int.MaxValue and skipCount to 0, so omitting both returns every match.
    /// </summary>
    public virtual async Task<List<ReferralWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? keyResult = null, int? progressInitialValueMin = null, int? progressInitialValueMax = null, int? progressCurrentValueMin = null, int? progressCurrentValueMax = null, int? progressTargetValueMin = null, int? progressTargetValueMax = null, ProgressStatus? progressState = null, double? proportionMin = null, double? proportionMax = null, double? pointMin = null, double? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string? referralName = null, ReferralType? referralType = null, SettlementStatus? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null, DateTime? creationTimeMin = null, DateTime? creationTimeMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Arguments are passed by position in ApplyFilter's order, where creationTimeMin and
        // creationTimeMax come before the three id filters, unlike this method's own parameter
        // list; keep both in step when adding a filter.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, keyResult, progressInitialValueMin, progressInitialValueMax, progressCurrentValueMin, progressCurrentValueMax, progressTargetValueMin, progressTargetValueMax, progressState, proportionMin, proportionMax, pointMin, pointMax, basicAmountMin, basicAmountMax, referrerId, referralName, referralType, settlementState, creationTimeMin, creationTimeMax, studentId, appUserId, referralCategoryId);
        // Sorting is a dynamic LINQ string over the joined shape, so default and caller keys need
        // the Referral prefix, e.g. "Referral.Point desc"; the Id after CreationTime fixes the
        // order of equal timestamps. PageBy skips skipCount rows and takes maxResultCount, so
        // skipCount 20 with maxResultCount 10 returns rows 21 to 30.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Referral.CreationTime desc, Referral.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Returns a page of bare referrals; it takes no student, user or category id, so ApplyFilter's
    /// null defaults leave those three filters off.
    /// </summary>
    public virtual async Task<List<Referral>> GetListAsync(string? filterText = null, string? keyResult = null, int? progressInitialValueMin = null, int? progressInitialValueMax = null, int? progressCurrentValueMin = null, int? progressCurrentValueMax = null, int? progressTargetValueMin = null, int? progressTargetValueMax = null, ProgressStatus? progressState = null, double? proportionMin = null, double? proportionMax = null, double? pointMin = null, double? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string? referralName = null, ReferralType? referralType = null, SettlementStatus? settlementState = null, DateTime? creationTimeMin = null, DateTime? creationTimeMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Sort keys here are plain Referral properties with no prefix, because the query has not
        // been projected into the navigation shape.
        return await ApplyFilter(await GetQueryableAsync(), filterText, keyResult, progressInitialValueMin, progressInitialValueMax, progressCurrentValueMin, progressCurrentValueMax, progressTargetValueMin, progressTargetValueMax, progressState, proportionMin, proportionMax, pointMin, pointMax, basicAmountMin, basicAmountMax, referrerId, referralName, referralType, settlementState, creationTimeMin, creationTimeMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Counts referrals with the same filters as GetListWithNavigationPropertiesAsync, to give a
    /// total beside one page; no joins, sorting or paging are applied.
    /// </summary>
    public virtual async Task<long> GetCountAsync(string? filterText = null, string? keyResult = null, int? progressInitialValueMin = null, int? progressInitialValueMax = null, int? progressCurrentValueMin = null, int? progressCurrentValueMax = null, int? progressTargetValueMin = null, int? progressTargetValueMax = null, ProgressStatus? progressState = null, double? proportionMin = null, double? proportionMax = null, double? pointMin = null, double? pointMax = null, decimal? basicAmountMin = null, decimal? basicAmountMax = null, Guid? referrerId = null, string? referralName = null, ReferralType? referralType = null, SettlementStatus? settlementState = null, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null, DateTime? creationTimeMin = null, DateTime? creationTimeMax = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, keyResult, progressInitialValueMin, progressInitialValueMax, progressCurrentValueMin, progressCurrentValueMax, progressTargetValueMin, progressTargetValueMax, progressState, proportionMin, proportionMax, pointMin, pointMax, basicAmountMin, basicAmountMax, referrerId, referralName, referralType, settlementState, creationTimeMin, creationTimeMax, studentId, appUserId, referralCategoryId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// Pairs each referral with its student, user and category through left outer joins. The group
    /// join into a collection, followed by DefaultIfEmpty, keeps the referral even when its foreign
    /// key is null or matches no row, and leaves that related property null. The query is only
    /// composed here; it runs when the caller executes it.
    /// </summary>
    protected virtual async Task<IQueryable<ReferralWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Referral> query)
    {
        var dbContext = await GetDbContextAsync();
        // Each joined entity's key is cast to Guid? so that its type matches the nullable foreign
        // key on the referral, as the join syntax requires.
        return from x in query
               join student in dbContext.Set<Student>() on x.StudentId equals (Guid?)student.Id into students
               from student in students.DefaultIfEmpty()
               join user in dbContext.Set<IdentityUser>() on x.AppUserId equals (Guid?)user.Id into users
               from user in users.DefaultIfEmpty()
               join category in dbContext.Set<ReferralCategory>() on x.ReferralCategoryId equals (Guid?)category.Id into categories
               from category in categories.DefaultIfEmpty()
               select new ReferralWithNavigationProperties { Referral = x, Student = student, AppUser = user, ReferralCategory = category };
    }

    /// <summary>
    /// WhereIf adds its predicate only when its condition is true, so a null value or a blank
    /// string switches that filter off, and all added predicates must hold together. Min and max
    /// bounds are inclusive: proportionMin 0.2 with proportionMax 0.5 keeps Proportion from 0.2 to
    /// 0.5, and a min above its max leaves nothing.
    /// </summary>
    protected virtual IQueryable<Referral> ApplyFilter(IQueryable<Referral> query, string? filterText, string? keyResult, int? progressInitialValueMin, int? progressInitialValueMax, int? progressCurrentValueMin, int? progressCurrentValueMax, int? progressTargetValueMin, int? progressTargetValueMax, ProgressStatus? progressState, double? proportionMin, double? proportionMax, double? pointMin, double? pointMax, decimal? basicAmountMin, decimal? basicAmountMax, Guid? referrerId, string? referralName, ReferralType? referralType, SettlementStatus? settlementState, DateTime? creationTimeMin, DateTime? creationTimeMax, Guid? studentId = null, Guid? appUserId = null, Guid? referralCategoryId = null)
    {
        // filterText matches when any of KeyResult, ReferralName, Title, Note or ReferralNumber
        // contains it, while keyResult and referralName each narrow one column. EF Core turns
        // Contains into a database substring match, so case handling follows the column's
        // collation.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.KeyResult.Contains(filterText) || e.ReferralName.Contains(filterText) || e.Title.Contains(filterText) || e.Note.Contains(filterText) || e.ReferralNumber.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(keyResult), e => e.KeyResult.Contains(keyResult))
            .WhereIf(progressInitialValueMin.HasValue, e => e.ProgressInitialValue >= progressInitialValueMin.Value)
            .WhereIf(progressInitialValueMax.HasValue, e => e.ProgressInitialValue <= progressInitialValueMax.Value)
            .WhereIf(progressCurrentValueMin.HasValue, e => e.ProgressCurrentValue >= progressCurrentValueMin.Value)
            .WhereIf(progressCurrentValueMax.HasValue, e => e.ProgressCurrentValue <= progressCurrentValueMax.Value)
            .WhereIf(progressTargetValueMin.HasValue, e => e.ProgressTargetValue >= progressTargetValueMin.Value)
            .WhereIf(progressTargetValueMax.HasValue, e => e.ProgressTargetValue <= progressTargetValueMax.Value)
            .WhereIf(progressState.HasValue, e => e.ProgressState == progressState)
            .WhereIf(proportionMin.HasValue, e => e.Proportion >= proportionMin.Value)
            .WhereIf(proportionMax.HasValue, e => e.Proportion <= proportionMax.Value)
            .WhereIf(pointMin.HasValue, e => e.Point >= pointMin.Value)
            .WhereIf(pointMax.HasValue, e => e.Point <= pointMax.Value)
            .WhereIf(basicAmountMin.HasValue, e => e.BasicAmount >= basicAmountMin.Value)
            .WhereIf(basicAmountMax.HasValue, e => e.BasicAmount <= basicAmountMax.Value)
            .WhereIf(referrerId.HasValue, e => e.ReferrerId == referrerId)
            .WhereIf(!string.IsNullOrWhiteSpace(referralName), e => e.ReferralName.Contains(referralName))
            .WhereIf(referralType.HasValue, e => e.ReferralType == referralType)
            .WhereIf(settlementState.HasValue, e => e.SettlementState == settlementState)
            .WhereIf(creationTimeMin.HasValue, e => e.CreationTime >= creationTimeMin.Value)
            .WhereIf(creationTimeMax.HasValue, e => e.CreationTime <= creationTimeMax.Value)
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId)
            .WhereIf(appUserId.HasValue, e => e.AppUserId == appUserId)
            .WhereIf(referralCategoryId.HasValue, e => e.ReferralCategoryId == referralCategoryId);
    }
}
