/*
 * Queries classes through a shared filter and, in the navigation variants, pairs each class with
 * its category. Lists and counts start from the base queryable and go through ApplyFilter.
 * GetWithNavigationPropertiesAsync and GetListWithNavigationPropertiesAsync then pass the filtered
 * query to GetQueryForNavigationPropertiesAsync, which left-joins ClassCategory. That join is on
 * the category key, so it keeps every class exactly once, and GetCountAsync, which skips the join,
 * counts the same rows the navigation list pages through.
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

namespace Zaltavan.School.Classes;

public class EfCoreClassRepository : EfCoreRepository<SchoolDbContext, Class, Guid>, IClassRepository
{
    public EfCoreClassRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<ClassWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Returns null when no class has this Id. A class whose ClassCategoryId matches no
        // category is returned with ClassCategory null.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<ClassWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? code = null, string? displayName = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? classCategoryId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync(ApplyFilter(await GetQueryableAsync(), filterText, name, code, displayName, description, isActive, displayOrderMin, displayOrderMax, classCategoryId));
        // Sort fields resolve against ClassWithNavigationProperties, so they carry the "Class." or
        // "ClassCategory." prefix. The default orders by display order, then newest first, then Id
        // to keep pages stable.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Class.DisplayOrder, Class.CreationTime desc, Class.Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<Class>> GetListAsync(string? filterText = null, string? name = null, string? code = null, string? displayName = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // This list takes no category argument, so passing null turns the category criterion off.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, code, displayName, description, isActive, displayOrderMin, displayOrderMax, null);
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "DisplayOrder, CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? code = null, string? displayName = null, string? description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? classCategoryId = null, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, code, displayName, description, isActive, displayOrderMin, displayOrderMax, classCategoryId);
        return await query.LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<ClassWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Class> classes)
    {
        var dbContext = await GetDbContextAsync();
        // @class escapes the keyword so it can name the range variable. DefaultIfEmpty turns the
        // join into a left outer join.
        return from @class in classes
               join classCategory in dbContext.Set<ClassCategory>() on @class.ClassCategoryId equals classCategory.Id into classCategories
               from classCategory in classCategories.DefaultIfEmpty()
               select new ClassWithNavigationProperties { Class = @class, ClassCategory = classCategory };
    }

    /// <summary>
    /// Only criteria with a value or a non-blank string are added, and they combine with AND.
    /// filterText matches any of Name, Code, DisplayName or Description. isActive false selects
    /// inactive classes, while null leaves activity unfiltered. displayOrderMin 3 with
    /// displayOrderMax 3 keeps only classes whose DisplayOrder is 3.
    /// </summary>
    protected virtual IQueryable<Class> ApplyFilter(IQueryable<Class> query, string? filterText, string? name, string? code, string? displayName, string? description, bool? isActive, int? displayOrderMin, int? displayOrderMax, Guid? classCategoryId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Code.Contains(filterText) || e.DisplayName.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(code), e => e.Code.Contains(code))
            .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.DisplayName.Contains(displayName))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(isActive.HasValue, e => e.IsActive == isActive)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(classCategoryId.HasValue, e => e.ClassCategoryId == classCategoryId);
    }
}
