/*
 * Defines the student aggregate. It inherits every scalar field and the validating constructor
 * from StudentBase, and adds only the navigation collections for class links, class history,
 * contact persons and referrals.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System.Collections.Generic;
using JetBrains.Annotations;
using Zaltavan.School.Common;
using Zaltavan.School.Contacts;
using Zaltavan.School.Referrals;


namespace Zaltavan.School.Students;

/// <summary>
/// Adds no validation or behaviour of its own, so any rule on field values lives in StudentBase or
/// in the manager.
/// </summary>
public class Student : StudentBase
{

    /// <summary>
    /// Neither constructor initialises any of the four collections, so each is null until it is
    /// assigned or loaded along with the student.
    /// </summary>
    public virtual ICollection<StudentClass> StudentClasses { get; set; }

    public virtual ICollection<StudentClassHistory> StudentClassHistories { get; set; }

    public virtual ICollection<ContactPerson> ContactPersons { get; set; }

    public virtual ICollection<Referral> Referrers { get; set; }

    /// <summary>
    /// Builds an instance without any checks and leaves every property at its default, for code
    /// that fills it in afterwards.
    /// </summary>
    protected Student()
    {
    }

    /// <inheritdoc/>
    public Student(
        Guid id,
        Guid? appUserId,
        Guid? termId,
        Guid? gradeId,
        Guid? classId,
        Guid? contactWayId,
        Guid? schoolUnitId,
        Guid? ageId, 
        Guid? schoolGradeId, 
        string name, 
        Gender gender, 
        StudentStatus state, 
        bool isActive, 
        Guid avatarId, 
        StudentProcessStatus processState, string? surname = null, 
        string? serialNumber = null, 
        string? phoneNumber = null, 
        string? iDNumber = null, 
        DateTime? checkInDate = null, 
        DateTime? checkOutDate = null, 
        string? nationality = null, 
        string? registeredResidence = null,
        string? remark = null, 
        DateTime? birthday = null, 
        Guid? bunkId = null, 
        Guid? dormitoryRoomId = null, 
        string? professionalCourseAppraisal = null, 
        string? literacyCourseAppraisal = null, 
        string? fullName = null, 
        int? pointsBalance = null)
        : base(
     id, 
     appUserId,
     termId,
        gradeId,
        classId,
        contactWayId,
        schoolUnitId, 
        ageId,
        schoolGradeId, 
     name, 
     gender, 
     state, 
     isActive, 
     avatarId, 
     processState, surname, 
     serialNumber, 
     phoneNumber, 
     iDNumber, 
     checkInDate, 
     checkOutDate, 
     nationality, 
     registeredResidence,
     remark, 
     birthday, 
     bunkId, 
     dormitoryRoomId, 
     professionalCourseAppraisal, 
     literacyCourseAppraisal, 
     fullName, 
     pointsBalance)
    {
    }
}
