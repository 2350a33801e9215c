/*
 * Provides the EF Core repository for Term; it adds no queries, so all reads and writes come from
 * the inherited EfCoreRepository members.
 */
using System;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.EntityFrameworkCore;

namespace Zaltavan.School.Terms;

public class EfCoreTermRepository : EfCoreRepository<SchoolDbContext, Term, Guid>, ITermRepository
{
    public EfCoreTermRepository(IDbContextProvider<SchoolDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }
}
