/*
 * Produces a single series with three company totals: departments, workplaces across all
 * departments, and dangers across all workplaces. A null company yields zero for each total.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Model;
using RiskManagement.Entities.Company;

namespace RiskManagement.Application.Implementation.Services.CompanyStatistics.Providers;

internal class OverallCompanyIndicatorsChartDataProvider : ICompanyChartDataProvider
{
    public Task<ChartData> ProvideAsync(Company company)
    {
        return Task.FromResult(new ChartData
        {
            Series = new[]
            {
                new ChartSeries
                {
                    Name = "Общая статистика организации",
                    Points = new[]
                    {
                        new ChartPoint
                        {
                            Label = "Подразделений",
                            Value = company?.Departments.Count ?? 0
                        },
                        new ChartPoint
                        {
                            Label = "Рабочих мест",
                            Value = company?.Departments.Sum(o => o.Workplaces.Count) ?? 0
                        },
                        new ChartPoint
                        {
                            Label = "Опасностей",
                            Value = company?.Departments.Sum(o => o.Workplaces.Sum(p => p.Dangers.Count)) ?? 0
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// The specification is ignored, so filtering never changes these totals.
    /// </summary>
    public Task<ChartData> ProvideAsync<TSource>(Company company, IChartDataSpecification<Department> specification) where TSource : class
    {
        return ProvideAsync(company);
    }
}
