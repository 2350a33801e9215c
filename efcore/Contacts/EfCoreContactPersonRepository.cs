/*
 * Looks up contact persons through a shared filter and can pair each one with the student it
 * belongs to. Every read goes through ApplyFilter on the base queryable. The navigation reads then
 * hand the filtered query to GetQueryForNavigationPropertiesAsync, which left-joins Student. In
 * the navigation list, sorting and paging come after the join, so sort names refer to the
 * wrapper's properties. The count uses the same filter, including studentId, without the join.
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
using Zaltavan.School.Students;

namespace Zaltavan.School.Contacts;

public class EfCoreContactPersonRepository : EfCoreRepository<SchoolDbContext, ContactPerson, Guid>, IContactPersonRepository
{
    public EfCoreContactPersonRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<ContactPersonWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Null comes back when no contact person has this Id. A contact person with no StudentId,
        // or with a StudentId that matches no student, is returned with Student null.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(x => x.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<ContactPersonWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, ContactPersonType? contactPersonType = null, string? phoneNumber = null, string? description = null, bool? isPrimary = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, surname, fullName, contactPersonType, phoneNumber, description, isPrimary, displayOrderMin, displayOrderMax, studentId);
        // Ordering happens on the joined query, so caller sort names need the "ContactPerson." or
        // "Student." prefix. The default shows newest first and breaks ties on Id so paging stays
        // stable.
        return await (await GetQueryForNavigationPropertiesAsync(query))
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ContactPerson.CreationTime desc, ContactPerson.Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<List<ContactPerson>> GetListAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, ContactPersonType? contactPersonType = null, string? phoneNumber = null, string? description = null, bool? isPrimary = null, int? displayOrderMin = null, int? displayOrderMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // studentId keeps its null default here, so this list spans all students.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, surname, fullName, contactPersonType, phoneNumber, description, isPrimary, displayOrderMin, displayOrderMax)
            .OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting)
            .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? surname = null, string? fullName = null, ContactPersonType? contactPersonType = null, string? phoneNumber = null, string? description = null, bool? isPrimary = null, int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, surname, fullName, contactPersonType, phoneNumber, description, isPrimary, displayOrderMin, displayOrderMax, studentId).LongCountAsync(cancellationToken);
    }

    protected virtual async Task<IQueryable<ContactPersonWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<ContactPerson> query)
    {
        var dbContext = await GetDbContextAsync();
        // Student.Id is cast to Guid? so that both join keys share the type of the nullable
        // StudentId, which the join syntax requires. A null StudentId matches no student, and the
        // left join then supplies null.
        return from x in query
               join student in dbContext.Set<Student>() on x.StudentId equals (Guid?)student.Id into students
               from student in students.DefaultIfEmpty()
               select new ContactPersonWithNavigationProperties { ContactPerson = x, Student = student };
    }

    /// <summary>
    /// studentId defaults to null so callers without a student filter can omit it. Criteria combine
    /// with AND, and filterText alone spans Name, Surname, FullName, PhoneNumber and Description
    /// with OR. A phoneNumber of "55" keeps any contact whose number contains "55" anywhere, not
    /// only at the start. isPrimary false selects non-primary contacts, and null ignores the flag.
    /// </summary>
    protected virtual IQueryable<ContactPerson> ApplyFilter(IQueryable<ContactPerson> query, string? filterText, string? name, string? surname, string? fullName, ContactPersonType? contactPersonType, string? phoneNumber, string? description, bool? isPrimary, int? displayOrderMin, int? displayOrderMax, Guid? studentId = null)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Surname.Contains(filterText) || e.FullName.Contains(filterText) || e.PhoneNumber.Contains(filterText) || e.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(surname), e => e.Surname.Contains(surname))
            .WhereIf(!string.IsNullOrWhiteSpace(fullName), e => e.FullName.Contains(fullName))
            .WhereIf(contactPersonType.HasValue, e => e.ContactPersonType == contactPersonType)
            .WhereIf(!string.IsNullOrWhiteSpace(phoneNumber), e => e.PhoneNumber.Contains(phoneNumber))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(isPrimary.HasValue, e => e.IsPrimary == isPrimary)
            .WhereIf(displayOrderMin.HasValue, e => e.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(studentId.HasValue, e => e.StudentId == studentId);
    }
}
