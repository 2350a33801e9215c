/*
 * Concrete age entity that adds nothing to its base and only forwards both constructors to it.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Ages;

public class Age : AgeBase
{
    protected Age()
    {

    }

    public Age(Guid id, string name, float value)
        : base(id, name, value)
    {

    }
}
