/*
 * Declares a transient domain service that returns the current Grade for a nullable tenant id.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Services;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Grades;

public interface IGradeManager : IDomainService, ITransientDependency
{
    Task<Grade> GetCurrentGradeAsync(Guid? tenantId);
}
