/*
 * Defines a contact record attached to a student, with audit fields and a tenant id so each
 * tenant's contacts are kept apart. The constructor is where input rules are enforced.
 * ContactPersonWithNavigationProperties pairs a contact with its loaded Student for queries that
 * return both.
 */
using System;
using Zaltavan.School.Students;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Contacts
{
    public class ContactPerson : AuditedEntity<System.Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual string? Surname { get; set; }

        public virtual string? FullName { get; set; }

        public virtual ContactPersonType ContactPersonType { get; set; }

        public virtual string? PhoneNumber { get; set; }

        public virtual string? Description { get; set; }

        public virtual bool IsPrimary { get; set; } = false;

        public virtual int DisplayOrder { get; set; } = 0;

        /// <summary>
        /// Nullable, so a contact can exist without a student; Student is the navigation for this
        /// key.
        /// </summary>
        public Guid? StudentId { get; set; }
        public Student Student { get; set; }


        public ContactPerson() {}

        /// <summary>
        /// Name must be non-null and at most 128 characters; surname and description allow 128,
        /// full name 256, phone 32. With a minimum of 0, Check.Length lets null through for the
        /// optional ones.
        /// </summary>
        public ContactPerson( System.Guid id, string name, string surname, string fullName, ContactPersonType contactPersonType, string phoneNumber, string description, bool isPrimary, int displayOrder)
        {

            Id = id;
            Check.NotNull(name, nameof(name));
            Check.Length(name, nameof(name), 128, 0);
            Check.Length(surname, nameof(surname), 128, 0);
            Check.Length(fullName, nameof(fullName), 256, 0);
            Check.Length(phoneNumber, nameof(phoneNumber), 32, 0);
            Check.Length(description, nameof(description), 128, 0);
            Name = name;
            Surname = surname;
            FullName = fullName;
            ContactPersonType = contactPersonType;
            PhoneNumber = phoneNumber;
            Description = description;
            IsPrimary = isPrimary;
            DisplayOrder = displayOrder;
        }

    }
    /// <summary>
    /// Result shape for queries that join a contact with its student, so callers get both without a
    /// second lookup.
    /// </summary>
    public class ContactPersonWithNavigationProperties
    {
        public ContactPerson ContactPerson { get; set; }

        public Student Student { get; set; }

    }

}
