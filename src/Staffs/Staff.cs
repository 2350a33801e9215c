/*
 * The concrete staff entity adds nothing to StaffBase and forwards every constructor argument
 * unchanged, so all fields and length checks live there.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp;
using Zaltavan.School.Common;

namespace Zaltavan.School.Staffs;

public class Staff : StaffBase
{
    /// <summary>
    /// Leaves every property at its default without running any checks.
    /// </summary>
    protected Staff()
    {

    }

    public Staff(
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
    ) : base(id, appUserId, jobId, name, gender, isQuit, surname, fullName, serialNumber, phoneNumber, iDNumber, onboardDate, departureDate)
    {

    }
}
