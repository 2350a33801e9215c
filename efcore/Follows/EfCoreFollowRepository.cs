/*
 * Reads Follow records with optional filters on text, time ranges, enums and foreign keys, and can
 * return each one together with its follow-up way, status, student and identity user. ApplyFilter
 * holds the shared criteria, so lists and counts stay consistent. The navigation methods run the
 * filtered query through GetQueryForNavigationPropertiesAsync, which left-joins the four related
 * tables, and only then sort and page. The plain GetListAsync takes no foreign-key filters, so it
 * narrows results only by the scalar criteria.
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

namespace Zaltavan.School.Follows;

public class EfCoreFollowRepository : EfCoreRepository<SchoolDbContext, Follow, Guid>, IFollowRepository
{
    public EfCoreFollowRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<FollowWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Yields null when the id is unknown. Related records that do not exist come back as null
        // properties rather than hiding the follow.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<FollowWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null, DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string? source = null, SourceType? sourceType = null, RecordType? recordType = null, Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Foreign-key filters test Follow's own id columns, so they still match when the
        // referenced row is absent from its table.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, record, followUpTimeMin, followUpTimeMax, nextFollowUpTimeMin, nextFollowUpTimeMax, source, sourceType, recordType, followUpWayId, followStatusId, studentId, appUserId);
        // Sort strings must use wrapper paths such as "Follow.FollowUpTime" or
        // "Student.<property>", because each row is a FollowWithNavigationProperties. The default
        // sorts newest first, with Id as the tiebreaker.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Follow.CreationTime desc, Follow.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Omits the four id filters: ApplyFilter's null defaults leave them off, and sorting names
    /// Follow properties directly.
    /// </summary>
    public virtual async Task<List<Follow>> GetListAsync(string? filterText = null, string? record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null, DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string? source = null, SourceType? sourceType = null, RecordType? recordType = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, record, followUpTimeMin, followUpTimeMax, nextFollowUpTimeMin, nextFollowUpTimeMax, source, sourceType, recordType)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? record = null, DateTime? followUpTimeMin = null, DateTime? followUpTimeMax = null, DateTime? nextFollowUpTimeMin = null, DateTime? nextFollowUpTimeMax = null, string? source = null, SourceType? sourceType = null, RecordType? recordType = null, Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null, CancellationToken cancellationToken = default)
    {
        // Takes the same criteria as the navigation list, so a caller can pair the two for paging
        // totals. The joins are left out because a left join never removes a follow.
        return await ApplyFilter(await GetQueryableAsync(), filterText, record, followUpTimeMin, followUpTimeMax, nextFollowUpTimeMin, nextFollowUpTimeMax, source, sourceType, recordType, followUpWayId, followStatusId, studentId, appUserId).LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<FollowWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Follow> query)
    {
        // The joined sets come from the same context as the incoming query, which EF Core needs in
        // order to compose everything into one query.
        var dbContext = await GetDbContextAsync();
        // Four chained left joins, each on a nullable foreign key cast to match. DefaultIfEmpty
        // keeps the follow when a key is null or points at a missing row. The identity user comes
        // from the IdentityUser set in the same context.
        return from x in query
               join way in dbContext.Set<FollowUpWay>() on x.FollowUpWayId equals (Guid?)way.Id into ways
               from way in ways.DefaultIfEmpty()
               join status in dbContext.Set<FollowStatus>() on x.FollowStatusId equals (Guid?)status.Id into statuses
               from status in statuses.DefaultIfEmpty()
               join student in dbContext.Set<Student>() on x.StudentId equals (Guid?)student.Id into students
               from student in students.DefaultIfEmpty()
               join user in dbContext.Set<IdentityUser>() on x.AppUserId equals (Guid?)user.Id into users
               from user in users.DefaultIfEmpty()
               select new FollowWithNavigationProperties { Follow = x, FollowUpWay = way, FollowStatus = status, Student = student, AppUser = user };
    }

    protected virtual IQueryable<Follow> ApplyFilter(IQueryable<Follow> query, string? filterText, string? record, DateTime? followUpTimeMin, DateTime? followUpTimeMax, DateTime? nextFollowUpTimeMin, DateTime? nextFollowUpTimeMax, string? source, SourceType? sourceType, RecordType? recordType, Guid? followUpWayId = null, Guid? followStatusId = null, Guid? studentId = null, Guid? appUserId = null)
    {
        // Absent or blank arguments add no clause. Time bounds are inclusive, so a max set to
        // midnight excludes later times on that day. filterText matches Record or Source, enum
        // arguments require equality, and all clauses combine with AND.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Record.Contains(filterText) || e.Source.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(record), e => e.Record.Contains(record))
            .WhereIf(followUpTimeMin.HasValue, e => e.FollowUpTime >= followUpTimeMin.Value)
            .WhereIf(followUpTimeMax.HasValue, e => e.FollowUpTime <= followUpTimeMax.Value)
            .WhereIf(nextFollowUpTimeMin.HasValue, e => e.NextFollowUpTime >= nextFollowUpTimeMin.Value)
            .WhereIf(nextFollowUpTimeMax.HasValue, e => e.NextFollowUpTime <= nextFollowUpTimeMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(source), e => e.Source.Contains(source))
            .WhereIf(sourceType.HasValue, e => e.SourceType == sourceType)
            .WhereIf(recordType.HasValue, e => e.RecordType == recordType)
            .WhereIf(followUpWayId.HasValue, e => e.FollowUpWayId == followUpWayId)
            .WhereIf(followStatusId.HasValue, e => e.FollowStatusId == followStatusId)
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId)
            .WhereIf(appUserId.HasValue, e => e.AppUserId == appUserId);
    }
}
