/*
 * Issues per-day serial numbers for leave requests, checks whether a number is taken or an
 * applicant still has unfinished leave, and writes the change log. Every method first switches the
 * ambient tenant to the given id, so repository queries and inserts run against that tenant's data
 * until the scope is disposed, and each is marked as a unit of work. A number is a year-month-day
 * prefix plus a four-digit counter taken from today's newest leave. IsExistingSerialNumberAsync
 * can then confirm a generated number is not already stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Zaltavan.Core;
using Zaltavan.School.Approvals;
using Volo.Abp;
using Volo.Abp.Domain.Services;
using Volo.Abp.Uow;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 请假领域管理
/// </summary>
public class LeaveManager : DomainService, ILeaveManager
{
    private readonly ILeaveRepository _leaveRepository;
    private readonly ILeaveChangeRepository _leaveChangeRepository;

    public LeaveManager(ILeaveRepository leaveRepository, ILeaveChangeRepository leaveChangeRepository)
    {
        _leaveRepository = leaveRepository;
        _leaveChangeRepository = leaveChangeRepository;
    }

    /// <summary>
    /// 获取每日新的请假单号
    /// 该方法线程不安全，如果需要请使用分布式锁
    /// </summary>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task<string> GetNewSerialNumberAsync([CanBeNull] Guid? tenantId)
    {
        // 查询最后一条请假单记录
        using var tenantScope = CurrentTenant.Change(tenantId);
        // Rows created before the start of today by Clock are excluded, so the counter restarts at
        // 0001 each day.
        var queryable = (await _leaveRepository.GetQueryableAsync())
                .Where(l => l.CreationTime >= Clock.Now.Date);
        // The newest row by CreationTime supplies the counter, not the highest number text. Only
        // the given tenant's rows created since the start of today by Clock are considered.
        queryable = queryable.OrderByDescending(l => l.CreationTime);
        var entity = await AsyncExecuter.FirstOrDefaultAsync(queryable);


        string returnValue = string.Empty;
        // The year is written as is; month and day go through FillZero with width 2 to form the
        // date prefix.
        var preValue = Clock.Now.Year.ToString() + CommonHelper.FillZero(Clock.Now.Month, 2) + CommonHelper.FillZero(Clock.Now.Day, 2);

        if (entity != null)
        {
            var number = entity.Number;

            if (!string.IsNullOrEmpty(number))
            {
                // The last four characters are read as the counter: a newest number ending in 0042
                // yields 42, and FillZero(43, 4) is appended. int.Parse throws when those
                // characters are not digits, and Substring throws when the number is shorter than
                // four characters.
                var currentValue = int.Parse(number.Substring(number.Length - 4, 4));
                returnValue = preValue + CommonHelper.FillZero(currentValue + 1, 4);
            }
            else
            {
                // A newest row with an empty number starts the day at counter 1, the same as when
                // no row exists.
                returnValue = preValue + CommonHelper.FillZero(1, 4);
            }
        }
        else
        {
            returnValue = preValue + CommonHelper.FillZero(1, 4);
        }

        return returnValue;
    }

    /// <summary>
    /// 查询是否存在相同的请假单号
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task<bool> IsExistingSerialNumberAsync([CanBeNull] Guid? tenantId, [NotNull] string serialNumber)
    {
        using (CurrentTenant.Change(tenantId))
        {
            // True once the repository counts at least one leave with this number in the current
            // tenant.
            var count = await _leaveRepository.GetCountAsync(number: serialNumber);
            if (count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 查询申请人是否存在未完成的请假
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="userId"></param>
    /// <param name="beginTime"></param>
    /// <param name="endTime"></param>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task<bool> IsExistingNotCompletedLeaveAsync([CanBeNull] Guid? tenantId, [NotNull] Guid userId, [CanBeNull] DateTime? beginTime, [CanBeNull] DateTime? endTime)
    {
        using (CurrentTenant.Change(tenantId))
        {
            // Any request of this applicant whose state is not Completed counts, whatever its
            // approval state.
            var queryable = (await _leaveRepository.GetQueryableAsync())
                .Where(l => l.ApplicantId == userId
                && l.LeaveState != LeaveStatus.Completed
                );

            if (await AsyncExecuter.CountAsync(queryable) > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 新增请假日志
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="leaveId"></param>
    /// <param name="state"></param>
    /// <param name="changeReason"></param>
    /// <param name="creatorUserId"></param>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task CreateLeaveChangeAsync([CanBeNull]Guid? tenantId, [NotNull]Guid leaveId, LeaveStatus state, LeaveChangeReason changeReason, [CanBeNull] Guid? creatorUserId)
    {
        using (CurrentTenant.Change(tenantId))
        {
            // The parameterless constructor initializes ExtraProperties; the change time comes
            // from Clock, not the caller.
            var leaveChange = new LeaveChange
            {
                TenantId = tenantId,
                LeaveId = leaveId,
                LeaveState = state,
                LeaveChangeReason = changeReason,
                ChangeTime = Clock.Now
            };

            await _leaveChangeRepository.InsertAsync(leaveChange);

            Logger.LogInformation($"Leave with Id {leaveId} generated a change set with reason {leaveChange.LeaveChangeReason}");
        }
    }
}
