using System.IO;
using System.Diagnostics;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace DataAccess.Tests;

/// <summary>
/// Базы данных для тестов: пустая база открывается первый раз в отдельном процессе (<see cref="Program"/>),
/// каждый тест получает временную копию уже обновленной базы.
/// </summary>
internal static class Db
{
    /// <summary>
    /// A relative path, resolved against the working directory that FirstOpen gives the child
    /// process.
    /// </summary>
    public const string FirstOpenConnectionString = "Data Source=risk.db";

    /// <summary>Что сообщила фабрика контекстов при первом открытии (см. <see cref="Program"/>).</summary>
    public static string[] FirstOpenOutput = Array.Empty<string>();

    /// <summary>
    /// Lazy, so the separate-process first open runs once per test run and every test copies the
    /// same file.
    /// </summary>
    private static readonly Lazy<string> _template = new(CreateTemplate);

    /// <summary>База, созданная первым открытием пустого файла.</summary>
    public static string Template => _template.Value;

    /// <summary>Новый временный файл с копией мигрированной базы.</summary>
    public static IServiceProvider NewProvider(out string path)
    {
        path = Path.Combine(Path.GetTempPath(), $"dal-test-{Guid.NewGuid():N}.db");
        // Each test works on its own copy, so tests never see each other's data.
        File.Copy(Template, path);
        return Build($"Data Source={path}");
    }

    public static IServiceProvider NewProvider() => NewProvider(out _);

    public static object Scalar(string path, string sql)
    {
        using var connection = new SqliteConnection($"Data Source={path}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        return command.ExecuteScalar();
    }

    public static List<(string Name, string Type, bool NotNull)> Columns(string path, string table)
    {
        using var connection = new SqliteConnection($"Data Source={path}");
        connection.Open();
        using var command = connection.CreateCommand();
        // The table name is quoted. A missing table returns zero rows rather than an error.
        command.CommandText = $"pragma table_info(\"{table}\")";
        using var reader = command.ExecuteReader();
        var ret = new List<(string, string, bool)>();
        while (reader.Read())
        {
            // table_info columns: 1 is the name, 2 the declared type, 3 the notnull flag.
            ret.Add((reader.GetString(1), reader.GetString(2), reader.GetInt64(3) != 0));
        }

        return ret;
    }

    // ServiceProvider реализует IAsyncDisposable из Microsoft.Bcl.AsyncInterfaces, который сборка не видит (CS0012)
    private static IServiceProvider Build(string connectionString) =>
        new DefaultServiceProviderFactory().CreateServiceProvider(new ServiceCollection().AddRiskManagementDal(connectionString));

    private static string CreateTemplate()
    {
        var directory = Path.GetDirectoryName(typeof(Db).Assembly.Location)!;
        var path = Path.Combine(directory, "risk.db");
        // Removes a file left over from an earlier run so the first open starts from an empty
        // database.
        File.Delete(path);
        FirstOpenOutput = FirstOpen(directory);
        return path;
    }

    /// <summary>Первое открытие базы risk.db в папке <paramref name="directory"/> отдельным процессом (см. <see cref="Program"/>).</summary>
    public static string[] FirstOpen(string directory)
    {
        var exe = typeof(Db).Assembly.Location;
        // The test assembly itself is run under mono as the child executable; its entry point is
        // Program.Main.
        var process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{FirstOpenConnectionString}\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = directory
        })!;
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output.Split('\n').Select(o => o.Trim())
            .Where(o => o.StartsWith("factory ") || o.StartsWith("heater ")) // Mono пишет в вывод и свои предупреждения
            .Concat(process.ExitCode == 0 ? Array.Empty<string>() : new[] { error })
            .ToArray();
    }
}
