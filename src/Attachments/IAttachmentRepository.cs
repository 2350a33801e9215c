/*
 * Attachment repository contract adding list and count queries filtered by name, description,
 * owning entity type and id, group, file id, MIME type and a display-order range.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Attachments;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Attachments;

public interface IAttachmentRepository : IRepository<Attachment, Guid>
{
    /// <summary>
    /// Sorting is a nullable string, and paging defaults to skip 0 and take up to int.MaxValue, so
    /// leaving them out asks for all matches in one list.
    /// </summary>
    Task<List<Attachment>> GetListAsync(
        string filterText = null,
                string name = null,
                string description = null,
                string entityType = null,
                Guid? entityId = null,
                string group = null,
                Guid? fileId = null,
                string mimeType = null,
                int? displayOrderMin = null,
                int? displayOrderMax = null,
        string sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the list's filters without sorting or paging, to total the matches.
    /// </summary>
    Task<long> GetCountAsync(
        string filterText = null,
                string name = null,
                string description = null,
                string entityType = null,
                Guid? entityId = null,
                string group = null,
                Guid? fileId = null,
                string mimeType = null,
                int? displayOrderMin = null,
                int? displayOrderMax = null,
        CancellationToken cancellationToken = default);
}
