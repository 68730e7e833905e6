// Stand-in for the NuGet package Awesome.Net.WritableOptions (not served by the registry here):
// the registration of writable options bound to a configuration section.

using Awesome.Net.WritableOptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Регистрирует <see cref="IWritableOptions{T}"/> для секции <paramref name="section"/>, записываемой в файл <paramref name="file"/>
    /// (относительный путь берется от папки программы). Конфигурация перезагружается после записи, если в контейнере
    /// зарегистрирован <see cref="IConfiguration"/> (корень конфигурации).
    /// </summary>
    public static IServiceCollection ConfigureWritable<T>(this IServiceCollection services, IConfigurationSection section, string file = "appsettings.json")
        where T : class, new()
    {
        services.Configure<T>(section);
        services.AddTransient<IWritableOptions<T>>(provider => new WritableOptions<T>(
            provider.GetRequiredService<IOptionsMonitor<T>>(),
            provider.GetService<IConfiguration>() as IConfigurationRoot,
            section.Key,
            file));
        return services;
    }
}
