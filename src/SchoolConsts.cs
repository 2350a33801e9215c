/*
 * Shared constants for the module's database table prefix, database schema and default admin
 * sign-in values.
 */
using Microsoft.Extensions.Configuration;

namespace Zaltavan.School;

public static class SchoolConsts
{
    public const string DbTablePrefix = "School";

    /// <summary>
    /// Null, so any code that reads this constant gets no schema name.
    /// </summary>
    public const string? DbSchema = null;
    public const string AdminEmailDefaultValue = "admin@abp.io";
    public const string AdminPasswordDefaultValue = "1q2w3E*";
}
