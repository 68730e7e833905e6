/*
 * Produces chart series for a whole company, or only for the departments that a specification's
 * IsSatisfiedBy accepts.
 */
using RiskManagement.Application.Interfaces.Model;
using RiskManagement.Entities.Company;

namespace RiskManagement.Application.Interfaces;

/// <summary> Поставщик данных для диаграмм статистики организации. </summary>
public interface ICompanyChartDataProvider
{
    Task<ChartData> ProvideAsync(Company company);

    Task<ChartData> ProvideAsync<TSource>(Company company, IChartDataSpecification<Department> specification) where TSource : class;
}
