/*
 * Domain service contract for leave-school requests that issues and checks per-tenant serial
 * numbers and tests a student for an existing request.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;
using Zaltavan.School;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveSchoolManager : IDomainService, ITransientDependency
    {
        /// <summary>
        /// Offers the same serial-number pair as the leave manager, with a nullable tenant id.
        /// </summary>
        Task<string> GetNewSerialNumberAsync(Guid? tenantId);

        Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string serialNumber);

        /// <summary>
        /// 是否存在已提交申请的离校记录
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<bool> IsExistingLeaveSchoolAsync(Guid? tenantId, Guid studentId);
    }
}
