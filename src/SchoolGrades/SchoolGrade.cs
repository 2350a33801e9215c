/*
 * Defines a tenant-scoped, audited grade record. The abstract base holds all the data and the
 * validating constructor, and SchoolGrade only forwards its arguments to it. A new instance gets a
 * fresh concurrency stamp, and its text fields pass length checks before they are assigned.
 */
using System;
using System.ComponentModel.DataAnnotations;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.SchoolGrades;

public abstract class SchoolGradeBase : AuditedEntity<Guid>, IMultiTenant, IHasConcurrencyStamp
{
    /// <summary>
    /// Null marks a host-side record. Through IMultiTenant, ABP's data filter limits queries to
    /// rows of the current tenant.
    /// </summary>
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// 年级名称
    /// </summary>
    public virtual string Name { get; set; }
    /// <summary>
    /// 年级描述
    /// </summary>
    public virtual string Description { get; set; }
    /// <summary>
    /// 学习阶段，如高中，初中，小学
    /// </summary>
    public virtual string Stage { get; set; }
    /// <summary>
    /// 年级所在组，如1组，2组，ABC类，二本线，一本线，一类，二类，A类，B类
    /// </summary>
    public virtual string Group { get; set; }
    /// <summary>
    /// 流程中的序列
    /// </summary>
    public virtual int ProcessSequence { get; set; }

    public string ConcurrencyStamp { get; set; }

    /// <summary>
    /// Leaves every property at its default and skips all validation, so only the persistence layer
    /// should use it.
    /// </summary>
    protected SchoolGradeBase()
    {

    }

    public SchoolGradeBase(
        Guid id,
        [NotNull] string name,
        int processSequence,
        [CanBeNull] string description = null,
        [CanBeNull] string stage = null,
        [CanBeNull] string group = null

    )
    {
        // Gives a new 32-character hex value with no hyphens, which ABP compares on update to
        // detect concurrent edits.
        this.ConcurrencyStamp = Guid.NewGuid().ToString("N");
        this.Id = id;
        // Check.Length throws only when a value is longer than the limit and lets null through. A
        // 129-character name or a 257-character description fails, while null optional fields
        // pass.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 128);
        Check.Length(description, nameof(description), 256);
        Check.Length(stage, nameof(stage), 128);
        Check.Length(group, nameof(group), 128);
        this.Name = name;
        this.ProcessSequence = processSequence;
        this.Description = description;
        this.Stage = stage;
        this.Group = group;
    }
}

public class SchoolGrade : SchoolGradeBase
{
    protected SchoolGrade()
    {

    }

    public SchoolGrade(
        Guid id,
        [NotNull] string name,
        int processSequence,
        [CanBeNull] string description = null,
        [CanBeNull] string stage = null,
        [CanBeNull] string group = null

    ) : base(id, name, processSequence, description, stage, group)
    {
    }
}
