/*
 * Repository for Term entities keyed by Guid, adding no members to IRepository.
 */
using System;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Terms;

public interface ITermRepository : IRepository<Term, Guid>
{
}
