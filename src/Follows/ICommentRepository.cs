/*
 * Declares Guid-keyed queries for Comment entities on top of the generic repository, filterable by
 * title, content, parentId and followId. The navigation-property list and GetCountAsync share the
 * same filters, so a page and its total can be requested with matching arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Follows;

public interface ICommentRepository : IRepository<Comment, Guid>
{
    Task<CommentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    Task<List<CommentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? title = null, string? content = null, Guid? parentId = null, Guid? followId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Filters by parentId but not followId, unlike the navigation-property list and the count.
    /// </summary>
    Task<List<Comment>> GetListAsync(string? filterText = null, string? title = null, string? content = null, Guid? parentId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? title = null, string? content = null, Guid? parentId = null, Guid? followId = null, CancellationToken cancellationToken = default);
}
