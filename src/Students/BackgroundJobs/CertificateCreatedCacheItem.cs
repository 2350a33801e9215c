using System;

namespace Zaltavan.School.Students.BackgroundJobs;

/// <summary>
/// Whether the certificate of a student in a batch has been drawn.
/// </summary>
[Serializable]
public class CertificateCreatedCacheItem
{
    public Guid StudentId { get; set; }
    public bool Created { get; set; }
    public string BatchName { get; set; }
}
