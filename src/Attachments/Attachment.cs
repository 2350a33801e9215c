/*
 * Links one stored file, by FileId, to any entity named by the EntityType string and EntityId. It
 * also carries an optional name, description, group and MIME type, plus a sort position. A
 * concurrency stamp supports optimistic updates, and an ABP extra-property dictionary holds fields
 * added outside the class.
 */
using System;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.Attachments;

public class Attachment
    : AuditedEntity<Guid>, IMultiTenant, IHasConcurrencyStamp, IHasExtraProperties
{
    public virtual Guid? TenantId { get; set; }

    [CanBeNull]
    public virtual string Name { get; set; }

    [CanBeNull]
    public virtual string Description { get; set; }

    [CanBeNull]
    public virtual string EntityType { get; set; }

    public virtual Guid EntityId { get; set; }

    [CanBeNull]
    public virtual string Group { get; set; }

    public virtual Guid FileId { get; set; }

    [CanBeNull]
    public virtual string MimeType { get; set; }

    public virtual int DisplayOrder { get; set; }

    public string ConcurrencyStamp { get; set; }

    public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; }

    /// <summary>
    /// The dictionary is created here so ExtraProperties is never null. It is then filled with the
    /// defaults of any extra properties configured for this entity.
    /// </summary>
    public Attachment()
    {
        ExtraProperties = new ExtraPropertyDictionary();
        this.SetDefaultsForExtraProperties();
    }

    public Attachment(
        Guid id,
        string name,
        [CanBeNull] string description,
        string entityType,
        Guid entityId,
        [CanBeNull] string group,
        Guid fileId,
        [CanBeNull] string mimeType,
        int displayOrder
    )
    {
        // Each new attachment starts with a fresh stamp: a Guid in "N" format, which is 32 hex
        // digits with no dashes.
        this.SetConcurrencyStampIfNotNull(Guid.NewGuid().ToString("N"));
        Id = id;
        Check.Length(name, nameof(name), 128);
        Check.Length(description, nameof(description), 512);
        // Here EntityType must not be null, though an empty or whitespace value passes;
        // AttachmentManager rejects those as well.
        Check.NotNull(entityType, nameof(entityType));
        Check.Length(entityType, nameof(entityType), 64);
        Check.Length(group, nameof(group), 32);
        Check.Length(mimeType, nameof(mimeType), 128);

        Name = name;
        Description = description;
        EntityType = entityType;
        EntityId = entityId;
        Group = group;
        FileId = fileId;
        MimeType = mimeType;
        DisplayOrder = displayOrder;
        ExtraProperties = new ExtraPropertyDictionary();
        this.SetDefaultsForExtraProperties();
    }
}
