using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces;

namespace DataAccess.Tests;

/// <summary>
/// Первое открытие базы в отдельном процессе: FixDangersInStoredJsons ищет appsettings.json рядом с входной сборкой,
/// а под dotnet test входной сборки нет (Assembly.GetEntryAssembly() == null). Здесь входная сборка - этот exe,
/// и его appsettings.json (ConnectionStrings:Default) указывает на ту же базу.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var provider = new DefaultServiceProviderFactory()
            .CreateServiceProvider(new ServiceCollection().AddRiskManagementDal(args[0]));
        var factory = provider.GetRequiredService<IAppDbContextFactory>();
        var heater = provider.GetRequiredService<IDalCacheHeater>();
        // Db.FirstOpen keeps only lines starting with "factory " or "heater ", and the tests
        // compare them word for word.
        factory.DurableMigrationsDiscovered += (_, names) => Console.WriteLine("factory durable: " + string.Join(",", names));
        factory.MigrationCompleted += (_, _) => Console.WriteLine("factory completed");
        heater.DurableMigrationsDiscovered += (_, names) => Console.WriteLine("heater durable: " + string.Join(",", names));
        heater.MigrationCompleted += (_, _) => Console.WriteLine("heater completed");
        heater.WarmUp(); // как при запуске программы: первое обращение к базе идет через прогрев кэша
        // A nonzero exit code makes Db.FirstOpen append stderr to the output.
        return 0;
    }
}
