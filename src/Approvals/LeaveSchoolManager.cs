/*
 * Issues per-day serial numbers for exit passes and answers whether a number is taken or a student
 * already has a pass. Each method switches the ambient tenant to the given id for its queries and
 * is marked as a unit of work. A number is the date prefix plus a four-digit counter, built with
 * the same steps as the leave numbering.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Zaltavan.Core;
using Zaltavan.School.Approvals;
using Volo.Abp;
using Volo.Abp.Domain.Services;
using Volo.Abp.Uow;

namespace Zaltavan.School.Approvals;

/// <summary>
/// 出校领域管理
/// </summary>
public class LeaveSchoolManager : DomainService, ILeaveSchoolManager
{
    private readonly ILeaveSchoolRepository _leaveSchoolRepository;

    public LeaveSchoolManager(ILeaveSchoolRepository leaveSchoolRepository)
    {
        _leaveSchoolRepository = leaveSchoolRepository;
    }

    /// <summary>
    /// 获取每日新的出校单号
    /// 该方法线程不安全，如果需要请使用分布式锁
    /// </summary>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task<string> GetNewSerialNumberAsync([CanBeNull] Guid? tenantId)
    {
        // 查询最后一条出校单记录
        using var tenantScope = CurrentTenant.Change(tenantId);
        var queryable = (await _leaveSchoolRepository.GetQueryableAsync())
                .Where(l => l.CreationTime >= Clock.Now.Date);
        // The given tenant's newest exit pass created today by Clock supplies the counter. This
        // sequence uses its own repository, separate from leave numbers.
        queryable = queryable.OrderByDescending(l => l.CreationTime);
        var entity = await AsyncExecuter.FirstOrDefaultAsync(queryable);


        string returnValue = string.Empty;
        // The prefix comes from Clock's year, then month and day each passed to FillZero with
        // width 2.
        var preValue = Clock.Now.Year.ToString() + CommonHelper.FillZero(Clock.Now.Month, 2) + CommonHelper.FillZero(Clock.Now.Day, 2);

        if (entity != null)
        {
            var number = entity.Number;

            if (!string.IsNullOrEmpty(number))
            {
                // The newest pass's last four characters are parsed as the counter, so a number
                // ending in 0007 leads to FillZero(8, 4); non-digit endings make int.Parse throw.
                var currentValue = int.Parse(number.Substring(number.Length - 4, 4));
                returnValue = preValue + CommonHelper.FillZero(currentValue + 1, 4);
            }
            else
            {
                // A newest pass with an empty number, or no pass created today, restarts at
                // counter 1.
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
    /// 查询是否存在相同的出校单号
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task<bool> IsExistingSerialNumberAsync([CanBeNull] Guid? tenantId, [NotNull] string serialNumber)
    {
        using (CurrentTenant.Change(tenantId))
        {
            // True once the repository counts any pass with this number in the current tenant.
            var count = await _leaveSchoolRepository.GetCountAsync(number:serialNumber);
            if (count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 查询学生是否存在已生成的出校单
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="studentId"></param>
    /// <returns></returns>
    [UnitOfWork]
    public virtual async Task<bool> IsExistingLeaveSchoolAsync([CanBeNull] Guid? tenantId, [NotNull] Guid studentId)
    {
        using (CurrentTenant.Change(tenantId))
        {
            // Any pass for the student counts, regardless of approval state or checkout time.
            var queryable = (await _leaveSchoolRepository.GetQueryableAsync())
                .Where(l => l.StudentId == studentId);

            if (await AsyncExecuter.CountAsync(queryable) > 0)
            {
                return true;
            }
            return false;
        }
    }
}
