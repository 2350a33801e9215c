/*
 * Reads students through EF Core in two shapes: bare Student rows, and
 * StudentWithNavigationProperties, which pairs each student with its user, term, grade, class,
 * contact way, school unit, age and school grade. Every list and count path first runs ApplyFilter
 * on the student set and only then joins, so filtering happens on student columns and the joins
 * just attach related rows. GetCountAsync takes the same criteria as
 * GetListWithNavigationPropertiesAsync, including the foreign key ids and studentIds, while
 * GetListAsync passes null for those and cannot filter by them. Sorting strings are dynamic LINQ
 * paths, prefixed with "Student." for the joined shape and bare for the Student shape.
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
using Volo.Abp.Identity;
using Zaltavan.School.Ages;
using Zaltavan.School.Classes;
using Zaltavan.School.Common;
using Zaltavan.School.Contacts;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Grades;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Schools;
using Zaltavan.School.Terms;

namespace Zaltavan.School.Students;

/// <summary>
/// Registered as IStudentRepository; the generic create, update and delete members come from
/// EfCoreRepository, and this class adds the filtered reads.
/// </summary>
public class EfCoreStudentRepository : EfCoreRepository<SchoolDbContext, Student, Guid>, IStudentRepository
{
    public EfCoreStudentRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Loads one student with its related entities, or null when no student has that id.
    /// </summary>
    public virtual async Task<StudentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The id filter is applied to the student set before the joins, so the joined query starts
        // from at most one student; FirstOrDefaultAsync returns null rather than throwing when
        // nothing matches.
        return await (await GetQueryForNavigationPropertiesAsync((await GetQueryableAsync()).Where(e => e.Id == id))).FirstOrDefaultAsync(cancellationToken);
    }

    /// <summary>
    /// Returns one page of students with related entities. This overload alone among the list
    /// methods accepts the foreign key ids and studentIds, so callers that need those filters must
    /// use it or GetCountAsync.
    /// </summary>
    public virtual async Task<List<StudentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? surname = null, string? serialNumber = null, string? phoneNumber = null, string? iDNumber = null, Gender? gender = null, DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null, StudentStatus? state = null, string? nationality = null, bool? isActive = null, string? registeredResidence = null, string? remark = null, DateTime? birthdayMin = null, DateTime? birthdayMax = null, Guid? bunkId = null, Guid? dormitoryRoomId = null, string? professionalCourseAppraisal = null, string? literacyCourseAppraisal = null, string? fullName = null, int? pointsBalanceMin = null, int? pointsBalanceMax = null, string? attendingSchool = null, StudentProcessStatus? processState = null, Guid? appUserId = null, Guid? termId = null, Guid? gradeId = null, Guid? classId = null, Guid? contactWayId = null, Guid? schoolUnitId = null, Guid? ageId = null, Guid? schoolGradeId = null, List<Guid>? studentIds = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filtering runs on IQueryable<Student> before the join, because ApplyFilter's conditions
        // refer to Student members and not to the wrapper type.
        var students = ApplyFilter(await GetQueryableAsync(), filterText, name, surname, serialNumber, phoneNumber, iDNumber, gender, checkInDateMin, checkInDateMax, checkOutDateMin, checkOutDateMax, state, nationality, isActive, registeredResidence, remark, birthdayMin, birthdayMax, bunkId, dormitoryRoomId, professionalCourseAppraisal, literacyCourseAppraisal, fullName, pointsBalanceMin, pointsBalanceMax, attendingSchool, processState, appUserId, termId, gradeId, classId, contactWayId, schoolUnitId, ageId, schoolGradeId, studentIds);
        // Still a query at this point; no database call happens until ToListAsync.
        var query = await GetQueryForNavigationPropertiesAsync(students);
        // Rows are now StudentWithNavigationProperties, so the default sort needs the Student.
        // prefix: newest CreationTime first, then Id for a fixed order. A caller's sorting must
        // use the same paths, such as "Student.Name" or a path under another navigation property.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Student.CreationTime desc, Student.Id" : sorting);
        // Paging comes after sorting so that skipCount and maxResultCount cut the ordered
        // sequence; skipCount 40 with maxResultCount 20 returns rows 41 to 60.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Returns bare Student rows without joins, for callers that only need student columns.
    /// </summary>
    public virtual async Task<List<Student>> GetListAsync(string? filterText = null, string? name = null, string? surname = null, string? serialNumber = null, string? phoneNumber = null, string? iDNumber = null, Gender? gender = null, DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null, StudentStatus? state = null, string? nationality = null, bool? isActive = null, string? registeredResidence = null, string? remark = null, DateTime? birthdayMin = null, DateTime? birthdayMax = null, Guid? bunkId = null, Guid? dormitoryRoomId = null, string? professionalCourseAppraisal = null, string? literacyCourseAppraisal = null, string? fullName = null, int? pointsBalanceMin = null, int? pointsBalanceMax = null, string? attendingSchool = null, StudentProcessStatus? processState = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The nine trailing nulls turn off the appUserId, termId, gradeId, classId, contactWayId,
        // schoolUnitId, ageId, schoolGradeId and studentIds filters, which this overload does not
        // take.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, surname, serialNumber, phoneNumber, iDNumber, gender, checkInDateMin, checkInDateMax, checkOutDateMin, checkOutDateMax, state, nationality, isActive, registeredResidence, remark, birthdayMin, birthdayMax, bunkId, dormitoryRoomId, professionalCourseAppraisal, literacyCourseAppraisal, fullName, pointsBalanceMin, pointsBalanceMax, attendingSchool, processState, null, null, null, null, null, null, null, null, null);
        // Without the wrapper the path has no Student. prefix; the default is newest CreationTime
        // first, then Id.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "CreationTime desc, Id" : sorting);
        return await query.PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Counts the students matching the same criteria as GetListWithNavigationPropertiesAsync, for
    /// that list's pager.
    /// </summary>
    public virtual async Task<long> GetCountAsync(string? filterText = null, string? name = null, string? surname = null, string? serialNumber = null, string? phoneNumber = null, string? iDNumber = null, Gender? gender = null, DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null, StudentStatus? state = null, string? nationality = null, bool? isActive = null, string? registeredResidence = null, string? remark = null, DateTime? birthdayMin = null, DateTime? birthdayMax = null, Guid? bunkId = null, Guid? dormitoryRoomId = null, string? professionalCourseAppraisal = null, string? literacyCourseAppraisal = null, string? fullName = null, int? pointsBalanceMin = null, int? pointsBalanceMax = null, string? attendingSchool = null, StudentProcessStatus? processState = null, Guid? appUserId = null, Guid? termId = null, Guid? gradeId = null, Guid? classId = null, Guid? contactWayId = null, Guid? schoolUnitId = null, Guid? ageId = null, Guid? schoolGradeId = null, List<Guid>? studentIds = null, CancellationToken cancellationToken = default)
    {
        // All filters, including the foreign key ids and studentIds, are passed through as the
        // joined list passes them.
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, surname, serialNumber, phoneNumber, iDNumber, gender, checkInDateMin, checkInDateMax, checkOutDateMin, checkOutDateMax, state, nationality, isActive, registeredResidence, remark, birthdayMin, birthdayMax, bunkId, dormitoryRoomId, professionalCourseAppraisal, literacyCourseAppraisal, fullName, pointsBalanceMin, pointsBalanceMax, attendingSchool, processState, appUserId, termId, gradeId, classId, contactWayId, schoolUnitId, ageId, schoolGradeId, studentIds);
        // The count runs on the filtered students without the joins; left joins never drop a
        // student, so this count equals the filtered student total.
        return await query.LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// Builds left outer joins with join ... into and DefaultIfEmpty, so a student still yields a
    /// row when a foreign key is null or points at no row, and the matching property of the result
    /// is then null. Each join compares the student's foreign key with the related entity's Id. The
    /// result stays an IQueryable that EF Core translates to SQL once enumerated, so callers can
    /// still sort and page it.
    /// </summary>
    protected virtual async Task<IQueryable<StudentWithNavigationProperties>> GetQueryForNavigationPropertiesAsync(IQueryable<Student> students)
    {
        // The related sets come from the repository's own DbContext so that EF Core can translate
        // the joins and the student query together.
        var dbContext = await GetDbContextAsync();
        // The user side joins the ABP Identity IdentityUser set on AppUserId.
        return from student in students
               join appUser in dbContext.Set<IdentityUser>() on student.AppUserId equals appUser.Id into appUsers
               from appUser in appUsers.DefaultIfEmpty()
               join term in dbContext.Set<Term>() on student.TermId equals term.Id into terms
               from term in terms.DefaultIfEmpty()
               join grade in dbContext.Set<Grade>() on student.GradeId equals grade.Id into grades
               from grade in grades.DefaultIfEmpty()
               join @class in dbContext.Set<Class>() on student.ClassId equals @class.Id into classes
               from @class in classes.DefaultIfEmpty()
               join contactWay in dbContext.Set<ContactWay>() on student.ContactWayId equals contactWay.Id into contactWays
               from contactWay in contactWays.DefaultIfEmpty()
               join schoolUnit in dbContext.Set<SchoolUnit>() on student.SchoolUnitId equals schoolUnit.Id into schoolUnits
               from schoolUnit in schoolUnits.DefaultIfEmpty()
               join age in dbContext.Set<Age>() on student.AgeId equals age.Id into ages
               from age in ages.DefaultIfEmpty()
               join schoolGrade in dbContext.Set<SchoolGrade>() on student.SchoolGradeId equals schoolGrade.Id into schoolGrades
               from schoolGrade in schoolGrades.DefaultIfEmpty()
               select new StudentWithNavigationProperties
               {
                   // Student is always set; each of the other eight properties may be null when
                   // its left join found no row.
                   Student = student,
                   AppUser = appUser,
                   Term = term,
                   Grade = grade,
                   Class = @class,
                   ContactWay = contactWay,
                   SchoolUnit = schoolUnit,
                   Age = age,
                   SchoolGrade = schoolGrade
               };
    }

    /// <summary>
    /// Applies every given criterion as an AND condition; a null or whitespace string, or a null
    /// value, skips its condition. Text criteria use Contains, which EF Core turns into a SQL
    /// substring match, so case sensitivity follows the database collation.
    /// </summary>
    protected virtual IQueryable<Student> ApplyFilter(IQueryable<Student> query, string? filterText, string? name, string? surname, string? serialNumber, string? phoneNumber, string? iDNumber, Gender? gender, DateTime? checkInDateMin, DateTime? checkInDateMax, DateTime? checkOutDateMin, DateTime? checkOutDateMax, StudentStatus? state, string? nationality, bool? isActive, string? registeredResidence, string? remark, DateTime? birthdayMin, DateTime? birthdayMax, Guid? bunkId, Guid? dormitoryRoomId, string? professionalCourseAppraisal, string? literacyCourseAppraisal, string? fullName, int? pointsBalanceMin, int? pointsBalanceMax, string? attendingSchool, StudentProcessStatus? processState, Guid? appUserId, Guid? termId, Guid? gradeId, Guid? classId, Guid? contactWayId, Guid? schoolUnitId, Guid? ageId, Guid? schoolGradeId, List<Guid>? studentIds)
    {
        // filterText is an OR across twelve text columns: "Lin" keeps a student whose Name, Remark
        // or any of the other ten columns contains it. Date, points and birthday bounds are
        // inclusive. studentIds applies only when it holds at least one id and becomes a SQL IN
        // list; a null or empty list leaves the query unfiltered, so it returns every student
        // rather than none.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Surname.Contains(filterText) || e.FullName.Contains(filterText) || e.SerialNumber.Contains(filterText) || e.PhoneNumber.Contains(filterText) || e.IDNumber.Contains(filterText) || e.Nationality.Contains(filterText) || e.RegisteredResidence.Contains(filterText) || e.Remark.Contains(filterText) || e.ProfessionalCourseAppraisal.Contains(filterText) || e.LiteracyCourseAppraisal.Contains(filterText) || e.AttendingSchool.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(surname), e => e.Surname.Contains(surname))
            .WhereIf(!string.IsNullOrWhiteSpace(serialNumber), e => e.SerialNumber.Contains(serialNumber))
            .WhereIf(!string.IsNullOrWhiteSpace(phoneNumber), e => e.PhoneNumber.Contains(phoneNumber))
            .WhereIf(!string.IsNullOrWhiteSpace(iDNumber), e => e.IDNumber.Contains(iDNumber))
            .WhereIf(gender.HasValue, e => e.Gender == gender)
            .WhereIf(checkInDateMin.HasValue, e => e.CheckInDate >= checkInDateMin.Value)
            .WhereIf(checkInDateMax.HasValue, e => e.CheckInDate <= checkInDateMax.Value)
            .WhereIf(checkOutDateMin.HasValue, e => e.CheckOutDate >= checkOutDateMin.Value)
            .WhereIf(checkOutDateMax.HasValue, e => e.CheckOutDate <= checkOutDateMax.Value)
            .WhereIf(state.HasValue, e => e.State == state)
            .WhereIf(!string.IsNullOrWhiteSpace(nationality), e => e.Nationality.Contains(nationality))
            .WhereIf(isActive.HasValue, e => e.IsActive == isActive)
            .WhereIf(!string.IsNullOrWhiteSpace(registeredResidence), e => e.RegisteredResidence.Contains(registeredResidence))
            .WhereIf(!string.IsNullOrWhiteSpace(remark), e => e.Remark.Contains(remark))
            .WhereIf(birthdayMin.HasValue, e => e.Birthday >= birthdayMin.Value)
            .WhereIf(birthdayMax.HasValue, e => e.Birthday <= birthdayMax.Value)
            .WhereIf(bunkId.HasValue, e => e.BunkId == bunkId)
            .WhereIf(dormitoryRoomId.HasValue, e => e.DormitoryRoomId == dormitoryRoomId)
            .WhereIf(!string.IsNullOrWhiteSpace(professionalCourseAppraisal), e => e.ProfessionalCourseAppraisal.Contains(professionalCourseAppraisal))
            .WhereIf(!string.IsNullOrWhiteSpace(literacyCourseAppraisal), e => e.LiteracyCourseAppraisal.Contains(literacyCourseAppraisal))
            .WhereIf(!string.IsNullOrWhiteSpace(fullName), e => e.FullName.Contains(fullName))
            .WhereIf(pointsBalanceMin.HasValue, e => e.PointsBalance >= pointsBalanceMin.Value)
            .WhereIf(pointsBalanceMax.HasValue, e => e.PointsBalance <= pointsBalanceMax.Value)
            .WhereIf(!string.IsNullOrWhiteSpace(attendingSchool), e => e.AttendingSchool.Contains(attendingSchool))
            .WhereIf(processState.HasValue, e => e.ProcessState == processState)
            .WhereIf(appUserId.HasValue, e => e.AppUserId == appUserId)
            .WhereIf(termId.HasValue, e => e.TermId == termId)
            .WhereIf(gradeId.HasValue, e => e.GradeId == gradeId)
            .WhereIf(classId.HasValue, e => e.ClassId == classId)
            .WhereIf(contactWayId.HasValue, e => e.ContactWayId == contactWayId)
            .WhereIf(schoolUnitId.HasValue, e => e.SchoolUnitId == schoolUnitId)
            .WhereIf(ageId.HasValue, e => e.AgeId == ageId)
            .WhereIf(schoolGradeId.HasValue, e => e.SchoolGradeId == schoolGradeId)
            .WhereIf(studentIds != null && studentIds.Count > 0, e => studentIds.Contains(e.Id));
    }
}
