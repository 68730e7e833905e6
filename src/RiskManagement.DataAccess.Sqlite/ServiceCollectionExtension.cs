/*
 * Registers the data access layer with the DI container: one context factory for the container's
 * lifetime, plus scoped repositories, the cache warmer and the directory change service. The class
 * sits in the Microsoft.Extensions.DependencyInjection namespace, so the extension is visible
 * wherever IServiceCollection is used.
 */
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DataAccess.Sqlite;
using RiskManagement.DataAccess.Sqlite.Repositories;
using RiskManagement.DataAccess.Sqlite.Repositories.Directory;
using RiskManagement.DataAccess.Sqlite.Repositories.Directory.Simple;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;
using Microsoft.Extensions.Logging;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtension
    {
        public static IServiceCollection AddRiskManagementDal(this IServiceCollection services, string connectionString)
        {
            // The factory is a singleton so its migration flag persists and migrations run once
            // per container. The logger factory is resolved with GetService, which gives null when
            // none is registered.
            return services
                .AddSingleton<IAppDbContextFactory>(sp => new ContextFactory(connectionString, sp.GetService<ILoggerFactory>()))
                .AddScoped<ISearchableRepository<Company>, CompanyRepository>()
                .AddScoped<IEntityRepository<Department>, DepartmentRepository>()
                .AddScoped<IEntityRepository<Workplace>, WorkplaceRepository>()
                .AddScoped<IEntityRepository<Employee>, EmployeeRepository>()
                .AddDirectoryRepositories()
                .AddScoped<IDalCacheHeater, DalCacheHeater>()
                .AddScoped<IDirectoryChangeService, DirectoryChangeService>()
                ;

        }

        /// <summary>
        /// Danger gets a searchable repository, ProfStandardCode an extended one, and the remaining
        /// directory entities simple ones.
        /// </summary>
        private static IServiceCollection AddDirectoryRepositories(this IServiceCollection services)
        {
            return services
                .AddScoped<ISearchableRepository<Danger>, DangerRepository>()
                .AddScoped<IExtendedDirectoryRepository<ProfStandardCode>, ProfStandardRepository>()
                .AddScoped<ISimpleDirectoryRepository<Consequence>, ConsequenceRepository>()
                .AddScoped<ISimpleDirectoryRepository<DangerFactor>, DangerFactorRepository>()
                .AddScoped<ISimpleDirectoryRepository<DangerSource>, DangerSourceRepository>()
                .AddScoped<ISimpleDirectoryRepository<EstimateObject>, EstimateObjectRepository>()
                .AddScoped<ISimpleDirectoryRepository<Exposure>, ExposureRepository>()
                .AddScoped<ISimpleDirectoryRepository<Frequency>, FrequencyRepository>()
                .AddScoped<ISimpleDirectoryRepository<Measure>, MeasureRepository>();
        }
    }
}
