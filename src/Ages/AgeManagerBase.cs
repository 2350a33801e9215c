/*
 * Domain service that checks an age name, then builds or loads the age and saves it through the
 * injected repository.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Ages;

public abstract class AgeManagerBase : DomainService
{
    protected IAgeRepository _ageRepository;

    public AgeManagerBase(IAgeRepository ageRepository)
    {
        _ageRepository = ageRepository;
    }

    public virtual async Task<Age> CreateAsync(
    string name, float value)
    {
        // Rejects null, empty and whitespace-only names, which is stricter than the entity
        // constructor, which rejects only null.
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 128);

        var age = new Age(
         GuidGenerator.Create(),
         name, value
         );

        return await _ageRepository.InsertAsync(age);
    }

    public virtual async Task<Age> UpdateAsync(
        Guid id,
        string name, float value, string concurrencyStamp = null
    )
    {
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 128);

        var age = await _ageRepository.GetAsync(id);

        age.Name = name;
        age.Value = value;

        // A null stamp keeps the loaded one, while a given stamp replaces it, so the save is
        // compared against the version the caller read.
        age.SetConcurrencyStampIfNotNull(concurrencyStamp);
        return await _ageRepository.UpdateAsync(age);
    }

}
