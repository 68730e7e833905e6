/*
 * Builds one chart series per department. Each series' points count that department's dangers by
 * name across its workplaces, largest count first.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Model;
using RiskManagement.Entities.Company;

namespace RiskManagement.Application.Implementation.Services.CompanyStatistics.Providers;

internal class DepartmentDangersCountChartDataProvider : ICompanyChartDataProvider
{
    public Task<ChartData> ProvideAsync(Company company)
    {
        return Task.FromResult(new ChartData
        {
            Series = company.Departments.Select(o => new ChartSeries
            {
                Name = o.Name,
                Points = o.Workplaces.SelectMany(p => p.Dangers).GroupBy(p => p.Name).Select(p => new ChartPoint
                {
                    Label = p.Key,
                    Value = p.Count()
                }).OrderByDescending(p => p.Value).ToArray()
            }).ToArray()
        });
    }

    public async Task<ChartData> ProvideAsync<TSource>(Company company, IChartDataSpecification<Department> specification) where TSource : class
    {
        ChartData data = await ProvideAsync(company);
        return new ChartData
        {
            Series = data.Series.Where((o, i) => specification.IsSatisfiedBy(company.Departments[i])).ToArray()
        };
    }
}
