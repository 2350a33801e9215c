/*
 * Domain service that creates and updates Staff entities through IStaffRepository. Both methods
 * check the same inputs before touching the repository, rejecting blank names that the Staff
 * constructor alone would accept. Creation then inserts a new entity with a generated id, while
 * update loads an existing entity, overwrites it and saves it.
 */
using Volo.Abp;
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Services;
using Volo.Abp.Domain.Repositories;
using Zaltavan.School.Common;

namespace Zaltavan.School.Staffs;

public abstract class StaffManagerBase : DomainService
{
    protected IStaffRepository _staffRepository;

    public StaffManagerBase(IStaffRepository staffRepository)
    {
        _staffRepository = staffRepository;
    }

    public virtual async Task<Staff> CreateAsync(
        Guid? appUserId, Guid? jobId, string name, Gender gender, bool isQuit, string surname = null, string fullName = null, string serialNumber = null, string phoneNumber = null, string iDNumber = null, DateTime? onboardDate = null, DateTime? departureDate = null)
    {
        // NotNullOrWhiteSpace rejects a name such as "  " that the StaffBase constructor would
        // store, since that constructor only rejects null.
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 128);
        Check.NotNull(gender, nameof(gender));
        Check.Length(surname, nameof(surname), 64);
        Check.Length(fullName, nameof(fullName), 64);
        Check.Length(serialNumber, nameof(serialNumber), 32);
        Check.Length(phoneNumber, nameof(phoneNumber), 16);
        Check.Length(iDNumber, nameof(iDNumber), 18);

        // GuidGenerator supplies the id, so callers never choose it.
        var staff = new Staff(
         GuidGenerator.Create(), appUserId, jobId, name, gender, isQuit, surname, fullName, serialNumber, phoneNumber, iDNumber, onboardDate, departureDate
        );

        return await _staffRepository.InsertAsync(staff);
    }

    /// <summary>
    /// Every field is overwritten, so an omitted optional argument clears it. A call with only the
    /// required arguments sets Surname, PhoneNumber and both dates to null.
    /// </summary>
    public virtual async Task<Staff> UpdateAsync(
        Guid id, Guid? appUserId, Guid? jobId, string name, Gender gender, bool isQuit, string surname = null, string fullName = null, string serialNumber = null, string phoneNumber = null, string iDNumber = null, DateTime? onboardDate = null, DateTime? departureDate = null)
    {
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 128);
        Check.NotNull(gender, nameof(gender));
        Check.Length(surname, nameof(surname), 64);
        Check.Length(fullName, nameof(fullName), 64);
        Check.Length(serialNumber, nameof(serialNumber), 32);
        Check.Length(phoneNumber, nameof(phoneNumber), 16);
        Check.Length(iDNumber, nameof(iDNumber), 18);

        // GetAsync throws EntityNotFoundException when no staff has this id. Validation runs
        // first, so bad input fails before any lookup.
        var staff = await _staffRepository.GetAsync(id);
        staff.AppUserId = appUserId;
staff.JobId = jobId;
        staff.Name = name;
        staff.Gender = gender;
        staff.IsQuit = isQuit;
        staff.Surname = surname;
        staff.FullName = fullName;
        staff.SerialNumber = serialNumber;
        staff.PhoneNumber = phoneNumber;
        staff.IDNumber = iDNumber;
        staff.OnboardDate = onboardDate;
        staff.DepartureDate = departureDate;

        return await _staffRepository.UpdateAsync(staff);
    }
}
