/*
 * Checks the chart data providers that the company chart factory creates, using one fixed company
 * of two departments, three workplaces and four workplace dangers of two kinds. Each test creates
 * a provider for one chart type, runs it on the company and compares the resulting series points
 * as label=value strings.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Enums;
using RiskManagement.Application.Interfaces.Model;
using RiskManagement.Entities.Company;
using Xunit;
using static Application.Tests.Fixtures;

namespace Application.Tests;

public class CompanyStatisticsTests
{
    private class NamedDepartment : IChartDataSpecification<Department>
    {
        public bool IsSatisfiedBy(Department item) => item.Name == "Подразделение 2";
    }

    /// <summary>
    /// Department 1 holds danger 10 twice and danger 20 once, and department 2 holds danger 20
    /// once, so the company totals are 2 for each danger.
    /// </summary>
    private readonly Company _company = Company(
        Department(1, Workplace(1, 1, Danger(10, 1, 1, 1), Danger(20, 1, 1, 1)), Workplace(2, 1, Danger(10, 1, 1, 1))),
        Department(2, Workplace(3, 1, Danger(20, 1, 1, 1))));

    private readonly ICompanyChartDataProviderFactory _factory = Services().GetRequiredService<ICompanyChartDataProviderFactory>();

    /// <summary>
    /// Formatting each point as label=value lets the assertions compare whole series, order
    /// included, as string arrays.
    /// </summary>
    private static string[] Points(ChartSeries series) => series.Points.Select(o => $"{o.Label}={o.Value}").ToArray();

    [Fact]
    public async Task Dangers_of_company_by_name()
    {
        var data = await _factory.Create(ChartDataType.TotalDangersCount).ProvideAsync(_company);
        Assert.Equal(new[] { "Опасность 10=2", "Опасность 20=2" }, Points(data.Series.Single()));
    }

    [Fact]
    public async Task Dangers_per_department_and_the_specification_filter()
    {
        var provider = _factory.Create(ChartDataType.DepartmentDangersCount);

        var data = await provider.ProvideAsync(_company);
        Assert.Equal(new[] { "Подразделение 1", "Подразделение 2" }, data.Series.Select(o => o.Name));
        Assert.Equal(new[] { "Опасность 10=2", "Опасность 20=1" }, Points(data.Series.First()));

        // The specification keeps only department 2, so the single remaining series has one point,
        // for danger 20.
        var filtered = await provider.ProvideAsync<object>(_company, new NamedDepartment());
        Assert.Equal(new[] { "Опасность 20=1" }, Points(filtered.Series.Single()));
    }

    [Fact]
    public async Task Overall_counts()
    {
        var data = await _factory.Create(ChartDataType.OverallCompanyIndicators).ProvideAsync(_company);
        // The counts follow from the structure: 2 departments, 3 workplaces, and 4 dangers summed
        // over the workplaces (2+1+1).
        Assert.Equal(new[] { "Подразделений=2", "Рабочих мест=3", "Опасностей=4" }, Points(data.Series.Single()));
    }
}
