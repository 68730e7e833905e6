/*
 * Builds the service provider and the company test data for the application tests. Services wires
 * the application services, plus the data access layer when given a connection string.
 * ServicesWithDatabase copies a template database, created once per run, to a new temporary file
 * and points the services at it. The Danger, Workplace, Department and Company helpers assemble
 * the model graph with names derived from ids.
 */
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Implementation;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;

namespace Application.Tests;

internal static class Fixtures
{
    // ServiceProvider реализует IAsyncDisposable из Microsoft.Bcl.AsyncInterfaces, который сборка не видит (CS0012)
    public static IServiceProvider Services(string? connectionString = null)
    {
        var services = new ServiceCollection().AddRiskManagement();
        if (connectionString != null)
        {
            services.AddRiskManagementDal(connectionString);
        }

        return new DefaultServiceProviderFactory().CreateServiceProvider(services);
    }

    /// <summary>
    /// Lazy runs template creation once, on the first ServicesWithDatabase call, and later calls
    /// reuse the same file.
    /// </summary>
    private static readonly Lazy<string> _template = new(CreateTemplate);

    /// <summary> Временная копия базы, созданной первым открытием (как в DataAccess.Tests). </summary>
    public static IServiceProvider ServicesWithDatabase()
    {
        // A new file for each call keeps each test's rows apart from the others'.
        var path = Path.Combine(Path.GetTempPath(), $"app-test-{Guid.NewGuid():N}.db");
        File.Copy(_template.Value, path);
        return Services($"Data Source={path}");
    }

    // FixDangersInStoredJsons читает appsettings.json рядом с входной сборкой, а под dotnet test ее нет:
    // первое открытие идет в отдельном процессе (Program), его appsettings.json указывает на ту же базу.
    private static string CreateTemplate()
    {
        var exe = typeof(Fixtures).Assembly.Location;
        var directory = Path.GetDirectoryName(exe)!;
        // Removing any risk.db left from an earlier run makes the child process create the
        // database anew.
        File.Delete(Path.Combine(directory, "risk.db"));
        // Runs this test assembly as a program in its output folder with a relative data source,
        // then waits so the file exists before it is copied.
        Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"Data Source=risk.db\"") { UseShellExecute = false, WorkingDirectory = directory })!.WaitForExit();
        return Path.Combine(directory, "risk.db");
    }

    public static DangerWrapper Danger(ulong id, double? consequence, double? exposure, double? frequency, params MeasureWrapper[] measures)
    {
        // A factor is added only when its argument is non-null, so a null leaves that list empty.
        // The three factors use fixed ids 1, 2 and 3.
        var danger = new DangerWrapper { Id = id, Name = $"Опасность {id}", Category = "к", Measures = measures.ToList() };
        if (consequence.HasValue) danger.Consequences.Add(new ConsequenceWrapper { Id = 1, Value = "последствия", Factor = consequence.Value });
        if (exposure.HasValue) danger.Exposures.Add(new ExposureWrapper { Id = 2, Value = "подверженность", Factor = exposure.Value });
        if (frequency.HasValue) danger.Frequencies.Add(new FrequencyWrapper { Id = 3, Value = "частота", Factor = frequency.Value });
        return danger;
    }

    public static Workplace Workplace(ulong id, uint employees, params DangerWrapper[] dangers) =>
        new() { Id = id, Name = $"Место {id}", EmployeeCount = employees, Dangers = dangers.ToList() };

    public static Department Department(ulong id, params Workplace[] workplaces) =>
        new() { Id = id, Name = $"Подразделение {id}", Workplaces = workplaces.ToList() };

    public static Company Company(params Department[] departments) =>
        new() { Id = 1, Name = "Организация", Departments = departments.ToList() };
}

/// <summary> Первое открытие базы: здесь входная сборка — этот exe. </summary>
public static class Program
{
    /// <summary>
    /// args[0] is the connection string, and creating then disposing one context is all that the
    /// first opening does.
    /// </summary>
    public static int Main(string[] args)
    {
        new DefaultServiceProviderFactory().CreateServiceProvider(new ServiceCollection().AddRiskManagementDal(args[0]))
            .GetRequiredService<IAppDbContextFactory>().Create().Dispose();
        return 0;
    }
}
