/*
 * Registers this module's report services in the DI container as transient services.
 */
namespace Microsoft.Extensions.DependencyInjection;

using Module.Reporting.Earth;
using Modules.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;

public class ModuleServiceRegistrator : IModuleServiceRegistrator
{
    public IServiceCollection Register(IServiceCollection services)
    {
        return services.AddTransient<ReportBuilderFactory>().AddTransient<IReportProvider, ReportProvider>();
    }
}
