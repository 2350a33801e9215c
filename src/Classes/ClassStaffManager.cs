/*
 * A domain service that creates, updates and looks up class-staff links through
 * IClassStaffRepository, which it receives via the primary constructor. Creating a link inserts it
 * without looking for an existing one; IsInClassStaffsAsync answers that question separately. No
 * tenant switch is made here, so queries run under the current ambient tenant.
 */
using System;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Services;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using System.Linq;
using Volo.Abp.Domain.Entities;
using Volo.Abp.SettingManagement;
using System.Data;

namespace Zaltavan.School.Classes;

public class ClassStaffManager(
    IClassStaffRepository classStaffRepository)
    : DomainService
{
    protected IClassStaffRepository _classStaffRepository = classStaffRepository;

    public virtual async Task<ClassStaff> CreateAsync(Guid classId, Guid staffId, bool isClassAdviser, bool isHeadTeacher, bool isAssistantTeacher, int displayOrder, [CanBeNull] string description = null, Guid? subjectId = null)
    {
        Check.NotNull(classId, nameof(classId));
        Check.NotNull(staffId, nameof(staffId));
        // The description may be null or empty, but more than 256 characters throws
        // ArgumentException.
        Check.Length(description, nameof(description), 256, 0);

        var classStaff = new ClassStaff(
         GuidGenerator.Create(),
         classId, staffId, isClassAdviser, isHeadTeacher, isAssistantTeacher, displayOrder, description, subjectId
        );

        // Nothing here prevents a second link for the same class and staff member; callers that
        // must avoid duplicates check IsInClassStaffsAsync first.
        return await _classStaffRepository.InsertAsync(classStaff);
    }

    public virtual async Task<ClassStaff> UpdateAsync(Guid id, Guid classId, Guid staffId, bool isClassAdviser, bool isHeadTeacher, bool isAssistantTeacher, int displayOrder, [CanBeNull] string description = null, Guid? subjectId = null)
    {
        Check.NotNull(classId, nameof(classId));
        Check.NotNull(staffId, nameof(staffId));
        Check.Length(description, nameof(description), 256, 0);

        // GetAsync throws EntityNotFoundException for an unknown id before any field changes.
        var classStaff = await _classStaffRepository.GetAsync(id);
        // The class and staff ids are overwritten too, so an update can move the link to another
        // class or staff member.
        classStaff.ClassId = classId;
        classStaff.StaffId = staffId;
        classStaff.IsClassAdviser = isClassAdviser;
        classStaff.IsHeadTeacher = isHeadTeacher;
        classStaff.IsAssistantTeacher = isAssistantTeacher;
        classStaff.DisplayOrder = displayOrder;
        classStaff.Description = description;
        classStaff.SubjectId = subjectId;

        return await _classStaffRepository.UpdateAsync(classStaff);
    }

    public virtual async Task<bool> IsInClassStaffsAsync(Guid classId, Guid staffId)
    {
        // Returns true when one or more rows match, so duplicate links still give true.
        var queryable = (await _classStaffRepository.GetQueryableAsync())
            .Where(x => x.ClassId == classId && x.StaffId == staffId);
        if (await AsyncExecuter.CountAsync(queryable) > 0)
        {
            return true;
        }
        return false;
    }
}
