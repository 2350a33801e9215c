/*
 * Declares queries over Student records with a wide filter set. It covers identity fields, gender,
 * check-in, check-out and birthday ranges, status and process status, dormitory bunk and room,
 * course appraisals, a points-balance range and attending school. A record can be read by id with
 * navigation properties, listed with or without them, or counted. The navigation list and the
 * count share every filter, including the related ids and an explicit studentIds list, while the
 * bare list's filters end at processState.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zaltavan.School.Common;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Students;

/// <summary>
/// Gets Guid-keyed CRUD from ABP's generic repository; the methods below add the filtered reads.
/// </summary>
public interface IStudentRepository : IRepository<Student, Guid>
{
    /// <summary>
    /// Reads one student by its Guid id in its with-navigation-properties form.
    /// </summary>
    Task<StudentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// The related-entity filters (appUserId, termId, gradeId, classId, contactWayId, schoolUnitId,
    /// ageId, schoolGradeId) and studentIds exist only here and in GetCountAsync, not in the bare
    /// list. state takes a StudentStatus and processState a separate StudentProcessStatus, so the
    /// two statuses are filtered independently. pointsBalanceMin and pointsBalanceMax bound an int
    /// balance.
    /// </summary>
    Task<List<StudentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        string? surname = null,
        string? serialNumber = null,
        string? phoneNumber = null,
        string? iDNumber = null,
        Gender? gender = null,
        DateTime? checkInDateMin = null,
        DateTime? checkInDateMax = null,
        DateTime? checkOutDateMin = null,
        DateTime? checkOutDateMax = null,
        StudentStatus? state = null,
        string? nationality = null,
        bool? isActive = null,
        string? registeredResidence = null,
        string? remark = null,
        DateTime? birthdayMin = null,
        DateTime? birthdayMax = null,
        Guid? bunkId = null,
        Guid? dormitoryRoomId = null,
        string? professionalCourseAppraisal = null,
        string? literacyCourseAppraisal = null,
        string? fullName = null,
        int? pointsBalanceMin = null,
        int? pointsBalanceMax = null,
        string? attendingSchool = null,
        StudentProcessStatus? processState = null,
        Guid? appUserId = null,
        Guid? termId = null,
        Guid? gradeId = null,
        Guid? classId = null,
        Guid? contactWayId = null,
        Guid? schoolUnitId = null,
        Guid? ageId = null,
        Guid? schoolGradeId = null,
        List<Guid>? studentIds = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Without the related-id and studentIds filters, this list cannot be scoped to a class, a term
    /// or a chosen set of students through its arguments. The paging defaults are a skip of 0 and a
    /// take of int.MaxValue.
    /// </summary>
    Task<List<Student>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? surname = null,
        string? serialNumber = null,
        string? phoneNumber = null,
        string? iDNumber = null,
        Gender? gender = null,
        DateTime? checkInDateMin = null,
        DateTime? checkInDateMax = null,
        DateTime? checkOutDateMin = null,
        DateTime? checkOutDateMax = null,
        StudentStatus? state = null,
        string? nationality = null,
        bool? isActive = null,
        string? registeredResidence = null,
        string? remark = null,
        DateTime? birthdayMin = null,
        DateTime? birthdayMax = null,
        Guid? bunkId = null,
        Guid? dormitoryRoomId = null,
        string? professionalCourseAppraisal = null,
        string? literacyCourseAppraisal = null,
        string? fullName = null,
        int? pointsBalanceMin = null,
        int? pointsBalanceMax = null,
        string? attendingSchool = null,
        StudentProcessStatus? processState = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Takes the navigation list's filters without sorting or paging, so it pairs with
    /// GetListWithNavigationPropertiesAsync for paged display.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? surname = null,
        string? serialNumber = null,
        string? phoneNumber = null,
        string? iDNumber = null,
        Gender? gender = null,
        DateTime? checkInDateMin = null,
        DateTime? checkInDateMax = null,
        DateTime? checkOutDateMin = null,
        DateTime? checkOutDateMax = null,
        StudentStatus? state = null,
        string? nationality = null,
        bool? isActive = null,
        string? registeredResidence = null,
        string? remark = null,
        DateTime? birthdayMin = null,
        DateTime? birthdayMax = null,
        Guid? bunkId = null,
        Guid? dormitoryRoomId = null,
        string? professionalCourseAppraisal = null,
        string? literacyCourseAppraisal = null,
        string? fullName = null,
        int? pointsBalanceMin = null,
        int? pointsBalanceMax = null,
        string? attendingSchool = null,
        StudentProcessStatus? processState = null,
        Guid? appUserId = null,
        Guid? termId = null,
        Guid? gradeId = null,
        Guid? classId = null,
        Guid? contactWayId = null,
        Guid? schoolUnitId = null,
        Guid? ageId = null,
        Guid? schoolGradeId = null,
        List<Guid>? studentIds = null,
        CancellationToken cancellationToken = default
    );
}
