/*
 * Declares one parameterless asynchronous operation, MigrateAsync, for applying database schema
 * migrations.
 */
using System.Threading.Tasks;

namespace Zaltavan.School.Data;

public interface ISchoolDbSchemaMigrator
{
    Task MigrateAsync();
}
