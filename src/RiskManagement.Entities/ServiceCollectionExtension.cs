/*
 * AddRiskManagementDomain registers AutoMapper with the profiles found in this assembly, such as
 * Profile, and returns the collection so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace RiskManagement.Entities;

public static class ServiceCollectionExtension
{
    public static IServiceCollection AddRiskManagementDomain(this IServiceCollection services)
    {
        services.AddAutoMapper(typeof(ServiceCollectionExtension));

        return services;
    }
}
