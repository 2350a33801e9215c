/*
 * Holds the scalar state of a student: personal details, dormitory placement, status flags and a
 * set of optional foreign keys. FullAuditedAggregateRoot adds audit, soft-delete and concurrency
 * fields, and IMultiTenant adds the tenant id. The public constructor validates string lengths
 * before copying every argument into its property, so a student built that way starts within these
 * limits. The setters do no checking, so later assignments, such as those in
 * StudentManagerBase.UpdateAsync, depend on the caller to validate.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using JetBrains.Annotations;
using Zaltavan.School.Common;

namespace Zaltavan.School.Students;

public abstract class StudentBase : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    /// <summary>
    /// The constructor does not assign this, so it stays null unless it is set elsewhere.
    /// </summary>
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// The constructor rejects a null name, but an empty string passes its length check because the
    /// minimum is zero; only StudentManagerBase rejects empty or whitespace-only names.
    /// </summary>
    public virtual string Name { get; set; }
    public virtual string? Surname { get; set; }

    public virtual string? SerialNumber { get; set; }

    public virtual string? PhoneNumber { get; set; }

    public virtual string? IDNumber { get; set; }

    public virtual Gender Gender { get; set; }

    public virtual DateTime? CheckInDate { get; set; }

    public virtual DateTime? CheckOutDate { get; set; }

    public virtual StudentStatus State { get; set; }

    public virtual string? Nationality { get; set; }

    public virtual bool IsActive { get; set; }

    public virtual string? RegisteredResidence { get; set; }

    public virtual string? Remark { get; set; }

    public virtual DateTime? Birthday { get; set; }

    public virtual Guid? BunkId { get; set; }

    public virtual Guid? DormitoryRoomId { get; set; }

    public virtual string? ProfessionalCourseAppraisal { get; set; }

    public virtual string? LiteracyCourseAppraisal { get; set; }

    public virtual string? FullName { get; set; }

    public virtual int? PointsBalance { get; set; }

    /// <summary>
    /// Neither the constructor nor StudentManagerBase.UpdateAsync sets this, so it is null on a
    /// newly constructed student and those update calls leave it unchanged.
    /// </summary>
    public  virtual string? AttendingSchool { get; set; }
    public virtual Guid AvatarId { get; set; }
    public virtual StudentProcessStatus ProcessState { get; set; }

    /// <summary>
    /// These ids are plain nullable Guids with no navigation property in this class, and unlike the
    /// fields above they are not virtual.
    /// </summary>
    public  Guid? AppUserId { get; set; }
    public  Guid? TermId { get; set; }
    public  Guid? GradeId { get; set; }

    public  Guid? ClassId { get; set; }
    public  Guid? ContactWayId { get; set; }
    public  Guid? SchoolUnitId { get; set; }
    public  Guid? AgeId { get; set; }
    public  Guid? SchoolGradeId { get; set; }

    /// <summary>
    /// Leaves every property at its default and skips all validation.
    /// </summary>
    protected StudentBase()
    {
    }

    /// <inheritdoc/>
    public StudentBase(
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

    {

        // Each Check.Length has a minimum of zero, so null and empty values pass and only a string
        // over the limit throws. For example, a 129-character surname fails while a null surname
        // is accepted.
        Id = id;
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(surname, nameof(surname), 128, 0);
        Check.Length(serialNumber, nameof(serialNumber), 64, 0);
        Check.Length(phoneNumber, nameof(phoneNumber), 32, 0);
        Check.Length(iDNumber, nameof(iDNumber), 32, 0);
        Check.Length(nationality, nameof(nationality), 64, 0);
        Check.Length(registeredResidence, nameof(registeredResidence), 128, 0);
        Check.Length(remark, nameof(remark), 256, 0);
        Check.Length(professionalCourseAppraisal, nameof(professionalCourseAppraisal), 256, 0);
        Check.Length(literacyCourseAppraisal, nameof(literacyCourseAppraisal), 256, 0);
        Check.Length(fullName, nameof(fullName), 256, 0);

     // Assignments come after all the checks, so when a value is too long the constructor throws
     // before setting any property.
     Name = name;
     Gender = gender;
     State = state;
     IsActive = isActive;
     AvatarId = avatarId;
     ProcessState = processState;

     Surname = surname;
     SerialNumber = serialNumber;
     PhoneNumber = phoneNumber;
     IDNumber = iDNumber;
     CheckInDate = checkInDate;
     CheckOutDate = checkOutDate;
     Nationality = nationality;
     RegisteredResidence = registeredResidence;
     Remark = remark;
     Birthday = birthday;
     BunkId = bunkId;
     DormitoryRoomId = dormitoryRoomId;
     ProfessionalCourseAppraisal = professionalCourseAppraisal;
     LiteracyCourseAppraisal = literacyCourseAppraisal;
     FullName = fullName;
     PointsBalance = pointsBalance;
        // The foreign-key ids are copied as given, and none is checked against an existing record.
        AppUserId = appUserId;
        TermId = termId;
        GradeId = gradeId;
        ClassId = classId;
        ContactWayId = contactWayId;
        SchoolUnitId = schoolUnitId;
        AgeId = ageId;
        SchoolGradeId = schoolGradeId;
     }

}
