/*
 * Finds assemblies matching Module.*.dll in the application base directory and loads each one.
 * Every concrete class in them that implements IModuleServiceRegistrator is created through its
 * parameterless constructor and registers into the same service collection.
 */
using System.Reflection;
using Modules.Interfaces;

namespace Microsoft.Extensions.DependencyInjection;

public static class ModuleServiceCollectionExtensions
{
    /// <summary>
    /// Находит модули (сборки Module.*.dll в папке программы) и вызывает их регистраторы служб.
    /// </summary>
    public static IServiceCollection AddModules(this IServiceCollection services)
    {
        // Registration order follows the order Directory.GetFiles returns, which is not guaranteed
        // to be sorted.
        foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Module.*.dll"))
        {
            var assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));

            foreach (var type in assembly.GetTypes().Where(o => o.IsClass && !o.IsAbstract && typeof(IModuleServiceRegistrator).IsAssignableFrom(o)))
            {
                ((IModuleServiceRegistrator)Activator.CreateInstance(type)).Register(services);
            }
        }

        return services;
    }
}
