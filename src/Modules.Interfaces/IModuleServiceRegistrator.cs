using Microsoft.Extensions.DependencyInjection;

namespace Modules.Interfaces;

/// <summary>
/// Точка входа модуля: регистрирует его службы в контейнере программы.
/// </summary>
public interface IModuleServiceRegistrator
{
    /// <summary>
    /// Returns the same collection so calls can be chained; AddModules ignores the returned value.
    /// </summary>
    IServiceCollection Register(IServiceCollection services);
}
