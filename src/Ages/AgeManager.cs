/*
 * Concrete age domain service that only passes the age repository to its base.
 */
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Ages;

namespace Zaltavan.School.Ages;

public class AgeManager : AgeManagerBase
{
    public AgeManager(IAgeRepository ageRepository)
        : base(ageRepository)
    {

    }
}
