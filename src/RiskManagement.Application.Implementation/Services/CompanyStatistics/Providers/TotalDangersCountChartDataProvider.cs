/*
 * Counts every danger in the company by name across all departments and workplaces. The result is
 * one series whose points run from most to least frequent.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Model;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;

namespace RiskManagement.Application.Implementation.Services.CompanyStatistics.Providers;

internal class TotalDangersCountChartDataProvider : ICompanyChartDataProvider
{
    public Task<ChartData> ProvideAsync(Company company)
    {
        // Sorting groups by name first matters because the later stable OrderByDescending keeps
        // that order among ties: two names counted 3 each appear alphabetically.
        var dangersByName = company.Departments.SelectMany(o => o.Workplaces.SelectMany(p => p.Dangers)).GroupBy(o => o.Name).OrderBy(o => o.Key).ToArray();
        var result = new ChartData
        {
            Series = new[]
            {
                new ChartSeries
                {
                    Name = "Опасности организации",
                    Points = dangersByName.Select(o => new ChartPoint
                    {
                        Label = o.Key,
                        Value = o.Count()
                    }).OrderByDescending(p => p.Value).ToArray()
                }
            }
        };
        return Task.FromResult(result);
    }

    /// <summary>
    /// Ignores the specification and returns the unfiltered totals.
    /// </summary>
    public Task<ChartData> ProvideAsync<TSource>(Company company, IChartDataSpecification<Department> specification) where TSource : class
    {
        return ProvideAsync(company);
    }
}
