using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DesktopUI;

namespace DesktopUI.Tests;

/// <summary>
/// Первое открытие базы (миграции) в отдельном процессе: FixDangersInStoredJsons читает appsettings.json рядом с входной
/// сборкой, а под dotnet test ее нет. Здесь входная сборка - этот exe, рядом с ним appsettings.json программы.
/// </summary>
public static class FirstOpen
{
    public static int Main()
    {
        var services = new ServiceCollection();
        // Settings are read from this exe's folder, where the program's appsettings.json sits, so
        // the migrations see the program's own configuration.
        Program.ConfigureServices(services, Program.LoadConfiguration(AppDomain.CurrentDomain.BaseDirectory));
        // Warming the cache is what opens the database for the first time and so runs the
        // migrations.
        new DefaultServiceProviderFactory().CreateServiceProvider(services).GetRequiredService<IDalCacheHeater>().WarmUp();
        return 0;
    }
}
