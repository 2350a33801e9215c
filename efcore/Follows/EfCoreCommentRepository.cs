/*
 * Reads Comment rows from SchoolDbContext, filtered by optional criteria, then sorted and paged,
 * either alone or paired with their Follow. Every read method builds its query through
 * ApplyFilter, so lists and counts apply the same criteria. The navigation variants pass the
 * filtered query through GetQueryForNavigationPropertiesAsync before ordering and paging. Nothing
 * reaches the database until the final async call that materializes the results.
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

namespace Zaltavan.School.Follows;

public class EfCoreCommentRepository : EfCoreRepository<SchoolDbContext, Comment, Guid>, ICommentRepository
{
    public EfCoreCommentRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<CommentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Returns null when no comment has this id; a comment whose follow is missing still comes
        // back, with Follow null.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<CommentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? title = null, string? content = null, Guid? parentId = null, Guid? followId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, title, content, parentId, followId);
        // Ordering comes after the join, so sort strings name wrapper paths such as
        // "Comment.Title". The default puts the newest first, with Id breaking ties so pages stay
        // stable. Skip 20 with take 10 gives rows 21 to 30.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Comment.CreationTime desc, Comment.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Takes no follow id, so ApplyFilter's default null leaves that criterion off; sort strings
    /// here name Comment properties directly.
    /// </summary>
    public virtual async Task<List<Comment>> GetListAsync(string? filterText = null, string? title = null, string? content = null, Guid? parentId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, title, content, parentId)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? title = null, string? content = null, Guid? parentId = null, Guid? followId = null, CancellationToken cancellationToken = default)
    {
        // Counts the filtered comments without the join; a left join on the Follow key adds no
        // rows, so this matches the total the navigation list pages over.
        return await ApplyFilter(await GetQueryableAsync(), filterText, title, content, parentId, followId).LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<CommentWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Comment> query)
    {
        var dbContext = await GetDbContextAsync();
        // DefaultIfEmpty makes this a left join that keeps comments with no matching Follow, and
        // the nullable cast lets the Guid key compare against FollowId.
        return from x in query
               join follow in dbContext.Set<Follow>() on x.FollowId equals (Guid?)follow.Id into follows
               from follow in follows.DefaultIfEmpty()
               select new CommentWithNavigationProperties { Comment = x, Follow = follow };
    }

    protected virtual IQueryable<Comment> ApplyFilter(IQueryable<Comment> query, string? filterText, string? title, string? content, Guid? parentId, Guid? followId = null)
    {
        // Each WhereIf adds its clause only when its argument is given, and blank or whitespace
        // strings count as absent. Clauses combine with AND, except filterText, which matches
        // either Title or Content.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Title.Contains(filterText) || e.Content.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(title), e => e.Title.Contains(title))
            .WhereIf(!string.IsNullOrWhiteSpace(content), e => e.Content.Contains(content))
            .WhereIf(parentId.HasValue, e => e.ParentId == parentId)
            .WhereIf(followId.HasValue, e => e.FollowId == followId);
    }
}
