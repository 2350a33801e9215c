// Stand-in for ABP's Identity module (Volo.Abp.Identity): the user entity, stored in the
// project's database, with the members the project reads.
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Identity
{
    public class IdentityUser : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; protected set; }
        public virtual string UserName { get; protected set; }
        public virtual string Email { get; protected set; }
        public virtual string PhoneNumber { get; protected set; }

        protected IdentityUser() { }

        public IdentityUser(Guid id, string userName, string email, Guid? tenantId = null) : base(id)
        {
            UserName = Check.NotNullOrWhiteSpace(userName, nameof(userName));
            // The email is kept as given, even when null or blank, whereas ABP's IdentityUser
            // rejects a blank email here.
            Email = email;
            TenantId = tenantId;
        }

        public virtual void SetPhoneNumber(string phoneNumber) => PhoneNumber = phoneNumber;
    }

    [DependsOn(typeof(AbpDddDomainModule))]
    public class AbpIdentityProDomainModule : AbpModule { }
}
