/*
 * Creates and updates students in the repository after validating their text fields. CreateAsync
 * checks the arguments, builds a Student with a new id from the domain service's GuidGenerator,
 * and inserts it. UpdateAsync runs the same checks, loads the existing student and overwrites its
 * fields before saving. Both methods take the full set of student fields, so a caller must pass
 * every value it wants to keep. The repository field is protected so derived managers can use it.
 */
using System;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;
using System.Threading.Tasks;
using Zaltavan.School.Common;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using JetBrains.Annotations;
using Volo.Abp.EventBus.Distributed;
using Zaltavan.School.Students;

namespace Zaltavan.School.Students;

public abstract class StudentManagerBase : DomainService
{
    protected IStudentRepository _studentRepository;

    public StudentManagerBase(IStudentRepository studentRepository)
    {
        _studentRepository = studentRepository;
    }

    public virtual async Task<Student> CreateAsync(
        Guid? appUserId, 
        Guid? termId, 
        Guid? gradeId, 
        Guid? classId, 
        Guid? contactWayId, 
        Guid? schoolUnitId, 
        Guid? ageId, 
        Guid? schoolGradeId, 
        string name, Gender gender, 
        StudentStatus state, 
        bool isActive, 
        Guid avatarId, 
        StudentProcessStatus processState, 
        string? surname = null, 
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
        // These checks are stricter than the Student constructor's: the name must contain a
        // non-whitespace character, so "" or "  " is rejected here even though the constructor
        // would accept it. Optional strings may be null, and each non-null one must fit its limit;
        // for example, phoneNumber may have at most 32 characters.
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 128);
        Check.NotNull(gender, nameof(gender));
        Check.NotNull(state, nameof(state));
        Check.NotNull(processState, nameof(processState));
        Check.Length(surname, nameof(surname), 128);
        Check.Length(serialNumber, nameof(serialNumber), 64);
        Check.Length(phoneNumber, nameof(phoneNumber), 32);
        Check.Length(iDNumber, nameof(iDNumber), 32);
        Check.Length(nationality, nameof(nationality), 64);
        Check.Length(registeredResidence, nameof(registeredResidence), 128);
        Check.Length(remark, nameof(remark), 256);
        Check.Length(professionalCourseAppraisal, nameof(professionalCourseAppraisal), 256);
        Check.Length(literacyCourseAppraisal, nameof(literacyCourseAppraisal), 256);
        Check.Length(fullName, nameof(fullName), 256);
        // The Student constructor repeats these length checks, so a limit must be changed in both
        // places to stay consistent.
        var student = new Student(GuidGenerator.Create(), 
        appUserId, termId, gradeId, classId, contactWayId, 
        schoolUnitId, ageId, schoolGradeId,
        name,  gender, state, isActive, avatarId, processState, surname, serialNumber, phoneNumber, iDNumber, checkInDate, checkOutDate, nationality, registeredResidence, remark, birthday, bunkId, dormitoryRoomId, professionalCourseAppraisal, literacyCourseAppraisal, fullName, pointsBalance);

        // InsertAsync is called without autoSave, so the row is written when the surrounding unit
        // of work completes.
        return await _studentRepository.InsertAsync(student);
    }

    public virtual async Task<Student> UpdateAsync(
        Guid id, 
        Guid? appUserId, 
        Guid? termId, 
        Guid? gradeId, 
        Guid? classId, 
        Guid? contactWayId, 
        Guid? schoolUnitId, 
        Guid? ageId, 
        Guid? schoolGradeId, 
        string name, Gender gender, 
        StudentStatus state,    
        bool isActive, 
        Guid avatarId, 
        StudentProcessStatus processState, 
        string? surname = null, 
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
        int? pointsBalance = null, string? concurrencyStamp = null)
    {
        // These are the same checks as in CreateAsync, and they run before the lookup, so invalid
        // input fails without reading from the database.
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 128);
        Check.NotNull(gender, nameof(gender));
        Check.NotNull(state, nameof(state));
        Check.NotNull(processState, nameof(processState));
        Check.Length(surname, nameof(surname), 128);
        Check.Length(serialNumber, nameof(serialNumber), 64);
        Check.Length(phoneNumber, nameof(phoneNumber), 32);
        Check.Length(iDNumber, nameof(iDNumber), 32);
        Check.Length(nationality, nameof(nationality), 64);
        Check.Length(registeredResidence, nameof(registeredResidence), 128);
        Check.Length(remark, nameof(remark), 256);
        Check.Length(professionalCourseAppraisal, nameof(professionalCourseAppraisal), 256);
        Check.Length(literacyCourseAppraisal, nameof(literacyCourseAppraisal), 256);
        Check.Length(fullName, nameof(fullName), 256);
        // GetAsync throws EntityNotFoundException when no student has this id, so no update is
        // attempted.
        var student = await _studentRepository.GetAsync(id);
        // Every listed field is overwritten, including the optional ones, so a call that omits
        // surname or remark sets them to null. AttendingSchool and TenantId are not touched.
        student.AppUserId = appUserId;
        student.TermId = termId;
        student.GradeId = gradeId;
        student.ClassId = classId;
        student.ContactWayId = contactWayId;
        student.SchoolUnitId = schoolUnitId;
        student.AgeId = ageId;
        student.SchoolGradeId = schoolGradeId;
        student.Name = name;
        student.Gender = gender;
        student.State = state;
        student.IsActive = isActive;
        student.AvatarId = avatarId;
        student.ProcessState = processState;
        student.Surname = surname;
        student.SerialNumber = serialNumber;
        student.PhoneNumber = phoneNumber;
        student.IDNumber = iDNumber;
        student.CheckInDate = checkInDate;
        student.CheckOutDate = checkOutDate;
        student.Nationality = nationality;
        student.RegisteredResidence = registeredResidence;
        student.Remark = remark;
        student.Birthday = birthday;
        student.BunkId = bunkId;
        student.DormitoryRoomId = dormitoryRoomId;
        student.ProfessionalCourseAppraisal = professionalCourseAppraisal;
        student.LiteracyCourseAppraisal = literacyCourseAppraisal;
        student.FullName = fullName;
        student.PointsBalance = pointsBalance;
        // A non-null stamp replaces the loaded one, so if the caller's copy is stale the save
        // fails with a concurrency conflict. With null, the loaded stamp stays and the save is not
        // checked against the caller's copy.
        student.SetConcurrencyStampIfNotNull(concurrencyStamp);
        return await _studentRepository.UpdateAsync(student);
    }

}
