/*
 * Concrete staff domain service that hands its repository to StaffManagerBase and adds nothing
 * else.
 */
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Services;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

public class StaffManager : StaffManagerBase
{
    public StaffManager(IStaffRepository staffRepository)
        : base(staffRepository)
    {
    }
}
