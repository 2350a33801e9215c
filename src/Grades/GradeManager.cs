/*
 * Finds a tenant's current grade by switching to that tenant and querying the repository for the
 * first grade whose window contains the clock's current time. GetCurrentGradeAsync simply
 * delegates to the database lookup.
 */
using Volo.Abp;
using System;
using System.Threading.Tasks;
using Volo.Abp.Caching;
using Volo.Abp.Uow;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Grades;

public class GradeManager : DomainService, IGradeManager
{
    private readonly IGradeRepository _gradeRepository;
    private readonly IDistributedCache<Grade> _cache;

    public GradeManager(IGradeRepository gradeRepository, IDistributedCache<Grade> cache)
    {
        _gradeRepository = gradeRepository;
        _cache = cache;
    }
    [UnitOfWork]
    public virtual async Task<Grade?> GetCurrentGradeAsync(Guid? tenantId)
    {
        using (CurrentTenant.Change(tenantId))
        {
            return await GetCurrentGradeFromDbAsync(tenantId);
        }
    }

    [UnitOfWork]
    public virtual async Task<Grade?> GetCurrentGradeFromDbAsync(Guid? tenantId)
    {
        using (CurrentTenant.Change(tenantId))
        {
            // A grade with a null BeginTime or EndTime never matches, because comparisons with
            // null are false. The result is null when no grade matches, and if windows overlap,
            // whichever matching row comes first is returned.
            return await _gradeRepository.FirstOrDefaultAsync(x => x.BeginTime < Clock.Now && x.EndTime > Clock.Now);
        }
    }
}
