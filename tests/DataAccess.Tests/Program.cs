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
        var factory = new DefaultServiceProviderFactory()
            .CreateServiceProvider(new ServiceCollection().AddRiskManagementDal(args[0]))
            .GetRequiredService<IAppDbContextFactory>();
        factory.DurableMigrationsDiscovered += (_, names) => Console.WriteLine("durable: " + string.Join(",", names));
        factory.MigrationCompleted += (_, _) => Console.WriteLine("completed");
        factory.Create().Dispose();
        return 0;
    }
}
