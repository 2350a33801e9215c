namespace Zaltavan.School.Students;

/// <summary>
/// 证书类型; part of queued job arguments, so values must stay
/// </summary>
public enum CertificateType
{
    Graduation,
    Award,
    Others
}
