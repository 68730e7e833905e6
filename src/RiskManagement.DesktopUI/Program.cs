using MelviZo.Infrastructure.ReportGenerationService.Impl;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Implementation;
using RiskManagement.Application.Interfaces.Options;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DesktopUI.Hooks;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Services;

namespace RiskManagement.DesktopUI;

public static class Program
{
    /// <summary> Файл настроек рядом с программой. </summary>
    public const string SETTINGS_FILE = "appsettings.json";

    private static readonly string AppFolder = AppDomain.CurrentDomain.BaseDirectory;

    [STAThread]
    private static void Main()
    {
        // относительные пути настроек (файл базы) - от папки программы, как их читает и миграция FixDangersInStoredJsons
        Environment.CurrentDirectory = AppFolder;

        // Both calls must come before the first window is created, and
        // SetCompatibleTextRenderingDefault throws if a window already exists.
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

        var services = new ServiceCollection();
        // The settings file is not optional, so a missing appsettings.json throws here, before any
        // window appears.
        ConfigureServices(services, LoadConfiguration(AppFolder));

        // The provider and the scope are disposed only after Run returns, so scoped services live
        // as long as the main window.
        using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();

        System.Windows.Forms.Application.Run(CreateMainForm(scope.ServiceProvider));
    }

    /// <summary> Читает настройки из файла <see cref="SETTINGS_FILE"/> в указанной папке. </summary>
    public static IConfigurationRoot LoadConfiguration(string folder)
    {
        return new ConfigurationBuilder()
            .SetBasePath(folder)
            .AddJsonFile(SETTINGS_FILE, optional: false, reloadOnChange: false)
            .Build();
    }

    /// <summary> Регистрирует службы программы и главное окно. </summary>
    public static IServiceCollection ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        // This is null when the "Default" key is absent.
        var connectionString = configuration.GetConnectionString("Default");
        var libreOfficeHome = configuration["LibreOfficeHome"];

        services.AddLogging(builder => builder.AddConfiguration(configuration.GetSection("Logging")).AddConsole())
            .AddRiskManagementDal(connectionString)
            .AddRiskManagement()
            .AddSingleton<IReportGenerationService>(sp => new ReportGenerationService(sp.GetRequiredService<ILoggerFactory>(), libreOfficeHome))
            .AddSingleton<IOutputValueFormatter, OutputValueFormatter>()
            .AddSingleton<IRiskLevelResolver, RiskLevelResolver>()
            .AddSingleton<IReportElementsHelper, ReportElementsHelper>()
            .AddSingleton<IReportCardRecordHelper, ReportCardRecordHelper>()
            .AddModules();

        // The writable section is keyed by nameof(SessionOptions), so renaming the class changes
        // the JSON key it reads and writes.
        services.AddSingleton(configuration)
            .ConfigureWritable<SessionOptions>(configuration.GetSection(nameof(SessionOptions)), SETTINGS_FILE);

        return services.AddSingleton<GlobalKeyboardHook>()
            .AddTransient<MainForm>();
    }

    /// <summary> Прогревает кэш данных (с миграцией базы) и создаёт главное окно. </summary>
    public static MainForm CreateMainForm(IServiceProvider provider)
    {
        var logger = provider.GetRequiredService<ILogger<MainForm>>();
        var cacheHeater = provider.GetRequiredService<IDalCacheHeater>();
        // Subscribe before WarmUp, or migrations found during warm-up are not logged.
        cacheHeater.DurableMigrationsDiscovered += (_, migrations) =>
            logger.LogInformation("Длительное обновление базы данных: {Migrations}", string.Join(", ", migrations));
        // Runs synchronously on the UI thread, before the form exists.
        cacheHeater.WarmUp();

        var mainForm = provider.GetRequiredService<MainForm>();
        mainForm.SetUser(Environment.UserName);

        return mainForm;
    }
}
