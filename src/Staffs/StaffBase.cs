/*
 * Abstract base for the staff entity. It is an audited, multi-tenant record of a person's names,
 * gender, contact and identity numbers, employment dates and quit flag, plus optional links by id
 * to an application user and a job. Its constructor enforces length limits, Staff supplies the
 * concrete type, and StaffManagerBase runs stricter checks before calling it.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp;
using Zaltavan.School.Common;

namespace Zaltavan.School.Staffs;

public abstract class StaffBase : AuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual string Surname { get; set; }

    public virtual string FullName { get; set; }

    public virtual string SerialNumber { get; set; }

    public virtual Gender Gender { get; set; }

    public virtual string PhoneNumber { get; set; }

    public virtual string IDNumber { get; set; }

    public virtual DateTime? OnboardDate { get; set; }

    public virtual DateTime? DepartureDate { get; set; }

    public virtual bool IsQuit { get; set; }

    public Guid? AppUserId { get; set; }

    public Guid? JobId { get; set; }

    /// <summary>
    /// Neither constructor assigns this collection, so it stays null until something sets it.
    /// </summary>
    public virtual ICollection<Zaltavan.School.Classes.ClassStaff> ClassStaffs { get; set; }

    protected StaffBase()
    {

    }

    public StaffBase(
        Guid id,
        Guid? appUserId,
        Guid? jobId,
        string name,
        Gender gender,
        bool isQuit,
        string surname = null,
        string fullName = null,
        string serialNumber = null,
        string phoneNumber = null,
        string iDNumber = null,
        DateTime? onboardDate = null,
        DateTime? departureDate = null
    ) : base(id)
    {
        // Only name must be non-null, and it may be empty because the minimum length is 0. Every
        // other string may be null, and a value longer than its limit throws ArgumentException.
        // For example, an 18-character IDNumber passes and a 19-character one fails.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128, 0);
        Check.Length(surname, nameof(surname), 64, 0);
        Check.Length(fullName, nameof(fullName), 64, 0);
        Check.Length(serialNumber, nameof(serialNumber), 32, 0);
        Check.Length(phoneNumber, nameof(phoneNumber), 16, 0);
        Check.Length(iDNumber, nameof(iDNumber), 18, 0);
        Name = name;
        Gender = gender;
        IsQuit = isQuit;
        Surname = surname;
        FullName = fullName;
        SerialNumber = serialNumber;
        PhoneNumber = phoneNumber;
        IDNumber = iDNumber;
        OnboardDate = onboardDate;
        DepartureDate = departureDate;
        AppUserId = appUserId;
        JobId = jobId;
    }

}
