/*
 * String constants naming School error codes, each under the School prefix.
 */
namespace Zaltavan.School;

public static class SchoolErrorCodes
{
    public const string ExistsInSameTenant = "School:ExistsInSameTenant";
}
