/*
 * Registers the risk-management application services with the dependency-injection container as
 * one chain, so a host can wire them up with a single call. Each registration method returns the
 * same collection it received, which lets further calls be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Implementation.Reporting;
using RiskManagement.Application.Implementation.Services;
using RiskManagement.Application.Implementation.Services.CompanyStatistics;
using RiskManagement.Application.Implementation.Services.DirectoryItemChangeHandlers;
using RiskManagement.Application.Implementation.Services.EquipmentIssue;
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities;
using RiskManagement.Reporting.Interfaces;

namespace RiskManagement.Application.Implementation
{
    public static class ServiceCollectionExtension
    {
        public static IServiceCollection AddRiskManagement(this IServiceCollection services)
        {
            // The domain registrations come first, then the directory-item change handlers.
            // Estimator is registered as its concrete type. EquipmentIssueRateProvider is
            // transient, and every other registration here is scoped.
            return services.AddRiskManagementDomain()
                .AddDirectoryItemChangeHandlers()
                .AddScoped<Estimator>()
                .AddScoped<IReportDangerSorter, ReportDangerSorter>()
                .AddScoped<ICompanyChartDataProviderFactory, CompanyChartDataProviderFactory>()
                .AddTransient<IEquipmentIssueRateProvider, EquipmentIssueRateProvider>()
                .AddScoped<IPreReportValidationService, PreReportValidationService>()
                .AddScoped<IReportingManager, ReportingManager>();
        }

        /// <summary>
        /// This is internal, so callers outside this assembly get these three handlers only through
        /// AddRiskManagement. Each handler is registered as its concrete type, not behind an
        /// interface.
        /// </summary>
        internal static IServiceCollection AddDirectoryItemChangeHandlers(this IServiceCollection services)
        {
            return services.AddScoped<DangerChangeHandler>()
                .AddScoped<CompanyDirectoryItemChangeHandler>()
                .AddScoped<WorkplaceDangerChangeHandler>();
        }
    }
}
