/*
 * Builds the host configuration with test overrides, starts the application once, and drops the
 * test database at the end. Test classes do their work through WithUnitOfWorkAsync, which opens a
 * scope, switches the tenant, and completes a fresh unit of work. InitializeAsync must run before
 * any other member, because Services and everything built on it read Application. SeedAsync,
 * GetAsync and the generic overload all go through WithUnitOfWorkAsync, so their reads and writes
 * happen inside a committed tenant unit of work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Npgsql;
using Quartz;
using Volo.Abp.BackgroundWorkers.Quartz;
using Volo.Abp.Quartz;
using Volo.Abp;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using Zaltavan.School.Common;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Students;
using Xunit;

namespace Zaltavan.School;

/// <summary>
/// Starts the application from the host module once for the test run, on a test database that is
/// created fresh, with its own SMS outbox and folders.
/// </summary>
public class SchoolFixture : IAsyncLifetime
{
    /// <summary>
    /// A fresh suffix of eight lowercase hex digits gives each run its own database, and keeps the
    /// name to letters, digits and underscores, which the DROP statement can use unquoted.
    /// </summary>
    public string DatabaseName { get; } = "zaltavan_school_test_" + Guid.NewGuid().ToString("N")[..8];

    public IAbpApplicationWithInternalServiceProvider Application { get; private set; }
    public IServiceProvider Services => Application.ServiceProvider;
    public string WorkFolder { get; } = Path.Combine(Path.GetTempPath(), "zaltavan-school-test-" + Guid.NewGuid().ToString("N"));
    public string OutboxFile => Path.Combine(WorkFolder, "sms-outbox.txt");
    public IConfiguration Configuration { get; private set; }
    /// <summary>
    /// Points at the "postgres" database, because the test database is dropped from a connection
    /// that is not using it.
    /// </summary>
    private string _serverConnectionString;

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(WorkFolder);
        var hostConfiguration = Program.BuildConfiguration(AppContext.BaseDirectory);
        // The builder starts from the host's connection string and is pointed at "postgres" to
        // record the server-level string. It is then pointed at the test database for the
        // application.
        var server = new NpgsqlConnectionStringBuilder(hostConfiguration.GetConnectionString("Default")) { Database = "postgres" };
        _serverConnectionString = server.ConnectionString;
        server.Database = DatabaseName;
        // The in-memory source is added last, so its keys override the same keys from the host
        // configuration.
        Configuration = new ConfigurationBuilder()
            .AddConfiguration(hostConfiguration)
            .AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionStrings:Default"] = server.ConnectionString,
                ["Sms:OutboxFile"] = OutboxFile,
                ["AppFolders:ImagesFolder"] = Path.Combine(WorkFolder, "images"),
                ["AppFolders:FontsFolder"] = Path.Combine(AppContext.BaseDirectory, "fonts"),
            })
            .Build();
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "images"), Path.Combine(WorkFolder, "images"));
        Application = await Program.CreateApplicationAsync(Configuration);
        await Application.InitializeAsync();
        // The workers' cron triggers stay paused, so that only a test's own run changes data.
        foreach (var workerType in Get<IOptions<AbpBackgroundWorkerQuartzOptions>>().Value.WorkerTypes)
            await Scheduler.PauseTrigger(((QuartzBackgroundWorkerBase)Services.GetRequiredService(workerType)).Trigger.Key);
    }

    public IScheduler Scheduler => Get<QuartzSchedulerHolder>().Scheduler;

    /// <summary>
    /// The application is shut down first so that its connections close; FORCE then ends any
    /// connections that remain, which DROP DATABASE would otherwise refuse to drop past.
    /// </summary>
    public async Task DisposeAsync()
    {
        await Application.ShutdownAsync();
        Application.Dispose();
        await using var connection = new NpgsqlConnection(_serverConnectionString);
        await connection.OpenAsync();
        await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {DatabaseName} WITH (FORCE)", connection);
        await drop.ExecuteNonQueryAsync();
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Runs the action inside a new unit of work of the given tenant, as the application layer would.</summary>
    public async Task WithUnitOfWorkAsync(Guid? tenantId, Func<IServiceProvider, Task> action)
    {
        using var scope = Services.CreateScope();
        // The tenant change lasts until this using ends, and requiresNew gives the action its own
        // unit of work even when another one is active.
        using (scope.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(tenantId))
        using (var uow = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>().Begin(requiresNew: true))
        {
            await action(scope.ServiceProvider);
            // Completing the unit of work saves the changes; if the action throws, this line is
            // skipped and nothing is committed.
            await uow.CompleteAsync();
        }
    }

    public async Task<T> WithUnitOfWorkAsync<T>(Guid? tenantId, Func<IServiceProvider, Task<T>> action)
    {
        T result = default!;
        await WithUnitOfWorkAsync(tenantId, async sp => { result = await action(sp); });
        return result;
    }

    /// <summary>Stores the rows, made inside the tenant (so they take its id), in one unit of work.</summary>
    public Task SeedAsync(Guid tenantId, Func<object[]> rows) =>
        WithUnitOfWorkAsync(tenantId, sp =>
        {
            // The rows are only added to the context here; they reach the database when the unit
            // of work completes.
            sp.GetRequiredService<IUnitOfWorkManager>().Current.GetOrAddDbContext<SchoolDbContext>().AddRange(rows());
            return Task.CompletedTask;
        });

    public Task<T> GetAsync<T>(Guid? tenantId, Guid id) where T : class, IEntity<Guid> =>
        WithUnitOfWorkAsync(tenantId, sp => sp.GetRequiredService<IRepository<T, Guid>>().GetAsync(id));

    /// <summary>A new mobile number, so a test reads only its own outbox lines.</summary>
    public static string NewPhone() => "13" + Random.Shared.NextInt64(100_000_000, 999_999_999);

    /// <summary>An active student in school, of the tenant it is made in.</summary>
    public static Student NewStudent(string name, string phoneNumber = null, Guid? appUserId = null, DateTime? checkInDate = null, Guid? classId = null,
        Guid? id = null, string serialNumber = null, Guid? termId = null, bool isActive = true) =>
        new(id ?? Guid.NewGuid(), appUserId, termId, null, classId, null, null, null, null, name, Gender.Male, StudentStatus.InSchool, isActive,
            Guid.Empty, StudentProcessStatus.Completed, serialNumber: serialNumber, phoneNumber: phoneNumber, checkInDate: checkInDate, fullName: name);

    /// <summary>The outbox lines sent to the numbers ("+86" added where absent).</summary>
    public string[] OutboxLines(params string[] phoneNumbers)
    {
        // Numbers are normalized first, so "13800000000" and "+8613800000000" become the same key.
        var to = phoneNumbers.Select(p => p.StartsWith("+86") ? p : "+86" + p).ToHashSet();
        // A line's recipient is its first tab-separated field; when there is no outbox file yet,
        // the result is an empty array.
        return File.Exists(OutboxFile) ? File.ReadAllLines(OutboxFile).Where(l => to.Contains(l.Split('\t')[0])).ToArray() : Array.Empty<string>();
    }

    private static void CopyFolder(string from, string to)
    {
        // A missing source folder is skipped without error; subfolders are recreated and existing
        // files are overwritten.
        if (!Directory.Exists(from)) return;
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target, true);
        }
    }
}

/// <summary>
/// Classes marked with this collection name share one fixture instance, and xUnit runs them one
/// after another rather than in parallel.
/// </summary>
[CollectionDefinition(Name)]
public class SchoolCollection : ICollectionFixture<SchoolFixture>
{
    public const string Name = "School";
}
