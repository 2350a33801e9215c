/*
 * Domain service contract for leaves that issues and checks serial numbers per tenant, detects a
 * user's unfinished leaves that overlap a period, and records leave state changes.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;
using Zaltavan.School;

namespace Zaltavan.School.Approvals
{
    public interface ILeaveManager : IDomainService, ITransientDependency
    {
        /// <summary>
        /// The tenant id is nullable, so in ABP a null value addresses the host side.
        /// </summary>
        Task<string> GetNewSerialNumberAsync(Guid? tenantId);

        Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string serialNumber);

        /// <summary>
        /// 是否存在未销假的请假记录，有重叠时间交集的
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="userId">发起计算的用户</param>
        /// <param name="beginTime">开始时间，如果为空则表示从无限早之前开始</param>
        /// <param name="endTime">截止时间，如果为空则表示到当前</param>
        /// <returns></returns>
        Task<bool> IsExistingNotCompletedLeaveAsync(Guid? tenantId, Guid userId, DateTime? beginTime, DateTime? endTime);

        /// <summary>
        /// Takes the new state and the reason for one leave, and creatorUserId is nullable.
        /// </summary>
        Task CreateLeaveChangeAsync(Guid? tenantId, Guid leaveId, LeaveStatus state, LeaveChangeReason changeReason, Guid? creatorUserId);
    }
}
