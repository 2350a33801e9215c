/*
 * A domain service that validates attachment fields and persists them through
 * IAttachmentRepository. CreateAsync builds a new attachment with a generated id and inserts it.
 * UpdateAsync loads an existing attachment, overwrites every field, applies an optional
 * concurrency stamp and saves it. Both run the same length checks before touching the repository.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Services;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Domain.Entities;
using JetBrains.Annotations;

namespace Zaltavan.School.Attachments;

public class AttachmentManager : DomainService
{
    private readonly IAttachmentRepository _attachmentRepository;

    public AttachmentManager(IAttachmentRepository attachmentRepository)
    {
        _attachmentRepository = attachmentRepository;
    }

    public async Task<Attachment> CreateAsync(
        string name,
        [CanBeNull] string description,
        string entityType,
        Guid entityId,
        [CanBeNull] string group,
        Guid fileId,
        [CanBeNull] string mimeType,
        int displayOrder)
    {
        Check.Length(name, nameof(name), 128);
        Check.Length(description, nameof(description), 512);
        // This is stricter than the Attachment constructor, because empty and whitespace entity
        // types are rejected here as well as null.
        Check.NotNullOrWhiteSpace(entityType, nameof(entityType));
        Check.Length(entityType, nameof(entityType), 64);
        Check.Length(group, nameof(group), 32);
        Check.Length(mimeType, nameof(mimeType), 128);

        var attachment = new Attachment(
         GuidGenerator.Create(),
         name, description, entityType, entityId, group, fileId, mimeType, displayOrder
        );

        return await _attachmentRepository.InsertAsync(attachment);
    }

    public async Task<Attachment> UpdateAsync(
        Guid id,
        string name,
        [CanBeNull] string description,
        string entityType,
        Guid entityId,
        [CanBeNull] string group,
        Guid fileId,
        [CanBeNull] string mimeType,
        int displayOrder, [CanBeNull] string concurrencyStamp = null)
    {
        Check.Length(name, nameof(name), 128);
        Check.Length(description, nameof(description), 512);
        Check.NotNullOrWhiteSpace(entityType, nameof(entityType));
        Check.Length(entityType, nameof(entityType), 64);
        Check.Length(group, nameof(group), 32);
        Check.Length(mimeType, nameof(mimeType), 128);

        // GetAsync throws ABP's EntityNotFoundException when no attachment has this id, so nothing
        // is changed for an unknown id.
        var attachment = await _attachmentRepository.GetAsync(id);
        attachment.Name = name;
        attachment.Description = description;
        attachment.EntityType = entityType;
        attachment.EntityId = entityId;
        attachment.Group = group;
        attachment.FileId = fileId;
        attachment.MimeType = mimeType;
        attachment.DisplayOrder = displayOrder;

        // A null stamp keeps the one just loaded, so the update is not checked against the
        // caller's copy. A non-null stamp replaces it, and ABP then reports a concurrency conflict
        // on save if it differs from the stored stamp.
        attachment.SetConcurrencyStampIfNotNull(concurrencyStamp);
        return await _attachmentRepository.UpdateAsync(attachment);
    }
}
