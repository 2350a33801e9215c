using System;

namespace Zaltavan.School.Students.BackgroundJobs;

/// <summary>
/// The cache key is ToString(), so two keys with equal members address the same entry.
/// </summary>
[Serializable]
public class CertificateCreatedCacheKey
{
    public Guid StudentId { get; set; }
    public string BatchName { get; set; }

    public override string ToString()
    {
        return $"{StudentId}:{BatchName}";
    }
}
