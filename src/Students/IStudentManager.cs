/*
 * Declares the domain-service contract for a student's bunk and room placement, status, points
 * balance, serial numbers, leave state and class membership. Every method takes a nullable tenant
 * id first, so each call states its tenant explicitly.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zaltavan.School.Classes;
using Volo.Abp;
using Volo.Abp.BackgroundWorkers.Quartz;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Sms;
using Volo.Abp.Timing;

namespace Zaltavan.School.Students;

public interface IStudentManager : IDomainService
{
    Task UpdateStudentBunk(Guid? tenantId, Guid? userId, Guid? previousUserId, Guid? bunkId, Guid? roomId);
    /// <summary>
    /// Unlike the bunk update, the user id here is non-nullable, so a status change always names a
    /// user.
    /// </summary>
    Task UpdateStudentState(Guid? tenantId, Guid userId, StudentStatus state);

    Task UpdateStudentPointsBalance(Guid? tenantId, Guid? userId, int? pointsBalance);

    Task<string> GetNewSerialNumberAsync(Guid? tenantId, Guid studentId);

    Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string serialNumber);

    Task<LeaveState> GetLeaveStateNotAvailableAsync(Guid? tenantId, Guid studentId, DateTime dueDate);

    Task<bool> IsInClassAsync(Guid? tenantId, Guid studentId, Guid classId);

    Task<StudentClass> GetStudentClassAsync(Guid? tenantId, Guid studentId, Guid classId);

    /// <summary>
    /// Assigned and cancelled classes arrive as separate lists for one student in a single call.
    /// </summary>
    Task SetClassesAsync(Guid? tenantId, Student student, List<StudentClass> assignedClasses, List<StudentClass> cancelledClasses);
}
