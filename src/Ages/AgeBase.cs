/*
 * Base age entity with a tenant id, a name, a float value, audit fields and a concurrency stamp;
 * its public constructor checks the name and stamps a fresh Guid.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Ages;

public abstract class AgeBase : AuditedEntity<Guid>, IMultiTenant, IHasConcurrencyStamp
{

	public virtual Guid? TenantId { get; set; }
	
	public virtual string Name { get; set; }

	public virtual float Value { get; set; }

	public string ConcurrencyStamp { get; set; }

    protected AgeBase()
    {

	}

    public AgeBase(Guid id, string name, float value)
    {
        ConcurrencyStamp=Guid.NewGuid().ToString("N");
		
        Id = id;
		Check.NotNull(name, nameof(name));
		// A name longer than 128 characters, for example 129, throws here, before Name is
		// assigned.
		Check.Length(name, nameof(name), 128);
        Name = name;
		Value = value;
		
    }

}
