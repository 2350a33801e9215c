/*
 * Manages Staff rows: listing, counting and filtered bulk deletion, plus reads that pair each
 * staff row with its identity user and job. Every operation starts from ApplyFilter on the Staff
 * set. The paired paths then go through GetQueryForNavigationPropertiesAsync, which left-joins
 * IdentityUser and Job, and sort and page the joined projection.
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
using Zaltavan.School.Common;

namespace Zaltavan.School.Staffs;

public class EfCoreStaffRepository : EfCoreRepository<SchoolDbContext, Staff, Guid>, IStaffRepository
{
    public EfCoreStaffRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Loads all matching staff into memory, then passes them to DeleteManyAsync; this path takes
    /// appUserId and jobId, so deletion can be narrowed to one user or job, while with no filters
    /// set every row the queryable returns is deleted.
    /// </summary>
    public virtual async Task DeleteAllAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, string? serialNumber = null, Gender? gender = null, string? phoneNumber = null, string? iDNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null, DateTime? departureDateMin = null, DateTime? departureDateMax = null, bool? isQuit = null, Guid? appUserId = null, Guid? jobId = null, CancellationToken cancellationToken = default)
    {
        var staffs = await ApplyFilter(await GetQueryableAsync(), filterText, name, surname, fullName, serialNumber, gender, phoneNumber, iDNumber, onboardDateMin, onboardDateMax, departureDateMin, departureDateMax, isQuit, appUserId, jobId).ToListAsync(cancellationToken);
        await DeleteManyAsync(staffs, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// The id filter is applied to Staff before joining, so at most one wrapper results, or null
    /// when the id has no row.
    /// </summary>
    public virtual async Task<StaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<StaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, string? serialNumber = null, Gender? gender = null, string? phoneNumber = null, string? iDNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null, DateTime? departureDateMin = null, DateTime? departureDateMax = null, bool? isQuit = null, Guid? appUserId = null, Guid? jobId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The filter runs on the base Staff set before the joins, so appUserId and jobId compare
        // foreign keys and rows whose user or job no longer exists can still match.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, surname, fullName, serialNumber, gender, phoneNumber, iDNumber, onboardDateMin, onboardDateMax, departureDateMin, departureDateMax, isQuit, appUserId, jobId);
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Staff.CreationTime desc, Staff.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<Staff>> GetListAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, string? serialNumber = null, Gender? gender = null, string? phoneNumber = null, string? iDNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null, DateTime? departureDateMin = null, DateTime? departureDateMax = null, bool? isQuit = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The plain list passes no appUserId or jobId, and both default to null in ApplyFilter, so
        // it cannot be narrowed by user or job.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, surname, fullName, serialNumber, gender, phoneNumber, iDNumber, onboardDateMin, onboardDateMax, departureDateMin, departureDateMax, isQuit)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, string? serialNumber = null, Gender? gender = null, string? phoneNumber = null, string? iDNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null, DateTime? departureDateMin = null, DateTime? departureDateMax = null, bool? isQuit = null, Guid? appUserId = null, Guid? jobId = null, CancellationToken cancellationToken = default)
    {
        // Accepts the same filters as DeleteAllAsync, so calling this first reports how many rows
        // a bulk delete with those arguments would remove.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, surname, fullName, serialNumber, gender, phoneNumber, iDNumber, onboardDateMin, onboardDateMax, departureDateMin, departureDateMax, isQuit, appUserId, jobId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// AppUserId and JobId are nullable keys, so each required key is cast to Guid? to make the
    /// join types match. A staff row with a null or unmatched key is kept by DefaultIfEmpty and
    /// gets a null AppUser or Job.
    /// </summary>
    protected virtual async Task<IQueryable<StaffWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Staff> query)
    {
        var dbContext = await GetDbContextAsync();
        return from x in query
               join user in dbContext.Set<IdentityUser>() on x.AppUserId equals (Guid?)user.Id into users
               from user in users.DefaultIfEmpty()
               join job in dbContext.Set<Job>() on x.JobId equals (Guid?)job.Id into jobs
               from job in jobs.DefaultIfEmpty()
               select new StaffWithNavigationProperties { Staff = x, AppUser = user, Job = job };
    }

    protected virtual IQueryable<Staff> ApplyFilter(IQueryable<Staff> query, string? filterText, string? name, string? surname, string? fullName, string? serialNumber, Gender? gender, string? phoneNumber, string? iDNumber, DateTime? onboardDateMin, DateTime? onboardDateMax, DateTime? departureDateMin, DateTime? departureDateMax, bool? isQuit, Guid? appUserId = null, Guid? jobId = null)
    {
        // All set arguments combine with AND. filterText is one OR substring match over Name,
        // Surname, FullName, SerialNumber, PhoneNumber and IDNumber. gender, isQuit, appUserId and
        // jobId are exact matches. Date pairs are inclusive, so onboardDateMin and onboardDateMax
        // set to the same instant keep only staff onboarded at that exact time.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Surname.Contains(filterText) || e.FullName.Contains(filterText) || e.SerialNumber.Contains(filterText) || e.PhoneNumber.Contains(filterText) || e.IDNumber.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(surname), e => e.Surname.Contains(surname))
            .WhereIf(!string.IsNullOrWhiteSpace(fullName), e => e.FullName.Contains(fullName))
            .WhereIf(!string.IsNullOrWhiteSpace(serialNumber), e => e.SerialNumber.Contains(serialNumber))
            .WhereIf(gender.HasValue, e => e.Gender == gender)
            .WhereIf(!string.IsNullOrWhiteSpace(phoneNumber), e => e.PhoneNumber.Contains(phoneNumber))
            .WhereIf(!string.IsNullOrWhiteSpace(iDNumber), e => e.IDNumber.Contains(iDNumber))
            .WhereIf(onboardDateMin.HasValue, e => e.OnboardDate >= onboardDateMin.Value)
            .WhereIf(onboardDateMax.HasValue, e => e.OnboardDate <= onboardDateMax.Value)
            .WhereIf(departureDateMin.HasValue, e => e.DepartureDate >= departureDateMin.Value)
            .WhereIf(departureDateMax.HasValue, e => e.DepartureDate <= departureDateMax.Value)
            .WhereIf(isQuit.HasValue, e => e.IsQuit == isQuit)
            .WhereIf(appUserId.HasValue, e => e.AppUserId == appUserId)
            .WhereIf(jobId.HasValue, e => e.JobId == jobId);
    }
}
