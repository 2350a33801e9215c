/*
 * Runs the school host as a console process. Main builds configuration from appsettings.json and
 * environment variables, creates the ABP application from SchoolHostModule with it, initializes
 * the application, then waits until Ctrl+C or SIGTERM and shuts the application down.
 * Configuration is built before the application is created, so the services registered at creation
 * see those values.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp;

namespace Zaltavan.School;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        using var application = await CreateApplicationAsync(BuildConfiguration());
        await application.InitializeAsync();
        var logger = application.ServiceProvider.GetRequiredService<ILogger<SchoolHostModule>>();
        logger.LogInformation("Zaltavan.School started; press Ctrl+C to stop.");

        var stopped = new TaskCompletionSource();
        // Setting e.Cancel keeps the runtime from ending the process at once, so ShutdownAsync
        // still runs; TrySetResult ignores a second press instead of throwing.
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.TrySetResult(); };
        // SIGTERM is handled the same way; the registration lives until Main returns because of
        // the using declaration.
        using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, signal => { signal.Cancel = true; stopped.TrySetResult(); });
        await stopped.Task;

        logger.LogInformation("Zaltavan.School is stopping.");
        await application.ShutdownAsync();
        return 0;
    }

    /// <summary>
    /// Environment variables are added after the JSON file, so they override its keys;
    /// appsettings.json must exist in the base path or Build throws.
    /// </summary>
    public static IConfigurationRoot BuildConfiguration(string basePath = null) =>
        new ConfigurationBuilder()
            .SetBasePath(basePath ?? AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: false)
            .AddEnvironmentVariables()
            .Build();

    /// <summary>Creates the application from the host module with the given configuration.</summary>
    public static Task<IAbpApplicationWithInternalServiceProvider> CreateApplicationAsync(IConfiguration configuration) =>
        AbpApplicationFactory.CreateAsync<SchoolHostModule>(options =>
        {
            // The configuration built here replaces the one registered in the service collection,
            // so services that ask for configuration get these values.
            options.Services.ReplaceConfiguration(configuration);
            // Console logging takes its levels from the Logging section of the same configuration.
            options.Services.AddLogging(logging => logging.AddConfiguration(configuration.GetSection("Logging")).AddConsole());
        });
}
