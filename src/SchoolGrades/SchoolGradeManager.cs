/*
 * Domain service that validates and persists school grades. CreateAsync builds a new grade with a
 * generated id and inserts it. UpdateAsync loads an existing grade, overwrites every editable
 * field and saves it with an optional concurrency stamp. SchoolGradeManager adds nothing to the
 * base.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.SchoolGrades
{
    public abstract class SchoolGradeManagerBase : DomainService
    {
        protected ISchoolGradeRepository _schoolGradeRepository;

        public SchoolGradeManagerBase(ISchoolGradeRepository schoolGradeRepository)
        {
            _schoolGradeRepository = schoolGradeRepository;
        }

        public virtual async Task<SchoolGrade> CreateAsync(
            [NotNull] string name,
            int processSequence,
            string? description = null,
            string? stage = null,
            string? group = null)
        {
            // Name must contain non-whitespace text and be at most 128 characters. Description is
            // capped at 256 and stage and group at 128, and null optional values pass.
            Check.NotNullOrWhiteSpace(name, nameof(name));
            Check.Length(name, nameof(name), 128);
            Check.Length(description, nameof(description), 256);
            Check.Length(stage, nameof(stage), 128);
            Check.Length(group, nameof(group), 128);

            var schoolGrade = new SchoolGrade(
             GuidGenerator.Create(),
             name, processSequence, description, stage, group
             );

            return await _schoolGradeRepository.InsertAsync(schoolGrade);
        }

        public virtual async Task<SchoolGrade> UpdateAsync(
            [NotNull] Guid id,
            [NotNull] string name,
            int processSequence,
            string? description = null,
            string? stage = null,
            string? group = null,
            string? concurrencyStamp = null)
        {
            Check.NotNullOrWhiteSpace(name, nameof(name));
            Check.Length(name, nameof(name), 128);
            Check.Length(description, nameof(description), 256);
            Check.Length(stage, nameof(stage), 128);
            Check.Length(group, nameof(group), 128);

            // Throws if no grade has this id. Fields passed as null overwrite the stored values
            // with null rather than keeping them.
            var schoolGrade = await _schoolGradeRepository.GetAsync(id);

            schoolGrade.Name = name;
            schoolGrade.ProcessSequence = processSequence;
            schoolGrade.Description = description;
            schoolGrade.Stage = stage;
            schoolGrade.Group = group;

            // A non-null stamp replaces the loaded one, so the update fails with a concurrency
            // error if the grade changed since the caller read it; null keeps the stamp just
            // loaded.
            schoolGrade.SetConcurrencyStampIfNotNull(concurrencyStamp);
            return await _schoolGradeRepository.UpdateAsync(schoolGrade);
        }
    }

    public class SchoolGradeManager : SchoolGradeManagerBase
    {
        public SchoolGradeManager(ISchoolGradeRepository schoolGradeRepository)
            : base(schoolGradeRepository)
        {
        }
    }
}
