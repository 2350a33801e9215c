/*
 * Lists and counts Attachment rows through one shared ApplyFilter, so a page and its total always
 * reflect the same conditions. No joins are made, so results are bare entities. Each argument is
 * optional and skipped when null or whitespace, and the ones given are ANDed.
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

namespace Zaltavan.School.Attachments;

public class EfCoreAttachmentRepository : EfCoreRepository<SchoolDbContext, Attachment, Guid>, IAttachmentRepository
{
    public EfCoreAttachmentRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<Attachment>> GetListAsync(string filterText = null, string name = null, string description = null, string entityType = null, Guid? entityId = null, string group = null, Guid? fileId = null, string mimeType = null, int? displayOrderMin = null, int? displayOrderMax = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, entityType, entityId, group, fileId, mimeType, displayOrderMin, displayOrderMax);
        // By default rows are sorted by DisplayOrder ascending, then newest first within equal
        // orders, then by Id so pages break stably on ties. A caller's sorting string replaces all
        // three keys.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "DisplayOrder, CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, string entityType = null, Guid? entityId = null, string group = null, Guid? fileId = null, string mimeType = null, int? displayOrderMin = null, int? displayOrderMax = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, entityType, entityId, group, fileId, mimeType, displayOrderMin, displayOrderMax);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual IQueryable<Attachment> ApplyFilter(IQueryable<Attachment> query, string filterText, string name, string description, string entityType, Guid? entityId, string group, Guid? fileId, string mimeType, int? displayOrderMin, int? displayOrderMax)
    {
        // entityType, group and mimeType use Contains rather than equality, so mimeType "image"
        // keeps "image/png" and "image/jpeg" alike. To select one exact owner, filter on entityId,
        // which compares exactly. The DisplayOrder bounds are inclusive: 1 to 3 keeps orders 1, 2
        // and 3.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.EntityType.Contains(filterText) || e.Group.Contains(filterText) || e.MimeType.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(!string.IsNullOrWhiteSpace(entityType), e => e.EntityType.Contains(entityType))
            .WhereIf(entityId.HasValue, e => e.EntityId == entityId)
            .WhereIf(!string.IsNullOrWhiteSpace(group), e => e.Group.Contains(group))
            .WhereIf(fileId.HasValue, e => e.FileId == fileId)
            .WhereIf(!string.IsNullOrWhiteSpace(mimeType), e => e.MimeType.Contains(mimeType))
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value);
    }
}
