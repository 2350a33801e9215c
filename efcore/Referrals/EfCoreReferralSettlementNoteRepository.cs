/*
 * Reads referral settlement notes, either alone or each paired with its referral settlement.
 * ApplyFilter narrows the note table, GetQueryForNavigationPropertiesAsync left-joins the
 * settlement, and the list methods sort with a dynamic string before paging.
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

public class EfCoreReferralSettlementNoteRepository : EfCoreRepository<SchoolDbContext, ReferralSettlementNote, Guid>, IReferralSettlementNoteRepository
{
    public EfCoreReferralSettlementNoteRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Returns the note with the given id and its settlement, or null when no note has that id.
    /// </summary>
    public virtual async Task<ReferralSettlementNoteWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<ReferralSettlementNoteWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? note = null, Guid? referralSettlementId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, note, referralSettlementId);
        // The default sort carries the ReferralSettlementNote prefix because it runs on the joined
        // shape, and caller-supplied sorting must use the same prefix.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ReferralSettlementNote.CreationTime desc, ReferralSettlementNote.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Takes no settlement id, so ApplyFilter's null default leaves that filter off; sort keys here
    /// are unprefixed note properties.
    /// </summary>
    public virtual async Task<List<ReferralSettlementNote>> GetListAsync(string? filterText = null, string? note = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, note)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? note = null, Guid? referralSettlementId = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, note, referralSettlementId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The group join followed by DefaultIfEmpty is a left join, so a note whose settlement id is
    /// null or unmatched is still returned, with ReferralSettlement null.
    /// </summary>
    protected virtual async Task<IQueryable<ReferralSettlementNoteWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<ReferralSettlementNote> query)
    {
        var dbContext = await GetDbContextAsync();
        return from x in query
               join settlement in dbContext.Set<ReferralSettlement>() on x.ReferralSettlementId equals (Guid?)settlement.Id into settlements
               from settlement in settlements.DefaultIfEmpty()
               select new ReferralSettlementNoteWithNavigationProperties { ReferralSettlementNote = x, ReferralSettlement = settlement };
    }

    /// <summary>
    /// filterText and note both search the Note column and are combined with AND, so filterText
    /// "late" with note "fee" keeps only notes containing both; blank strings and a null settlement
    /// id add no condition.
    /// </summary>
    protected virtual IQueryable<ReferralSettlementNote> ApplyFilter(IQueryable<ReferralSettlementNote> query, string? filterText, string? note, Guid? referralSettlementId = null)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Note.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(note), e => e.Note.Contains(note))
            .WhereIf(referralSettlementId.HasValue, e => e.ReferralSettlementId == referralSettlementId);
    }
}
