/*
 * Maps a chart data type to a freshly created provider that turns a company into chart data.
 */
using RiskManagement.Application.Implementation.Services.CompanyStatistics.Providers;
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Enums;

namespace RiskManagement.Application.Implementation.Services.CompanyStatistics;

internal class CompanyChartDataProviderFactory : ICompanyChartDataProviderFactory
{
    public ICompanyChartDataProvider Create(ChartDataType chartDataType)
    {
        // A new provider is built on each call. Values without a case, including undefined enum
        // numbers, throw ArgumentOutOfRangeException.
        return chartDataType switch
        {
            ChartDataType.TotalDangersCount => new TotalDangersCountChartDataProvider(),
            ChartDataType.DepartmentDangersCount => new DepartmentDangersCountChartDataProvider(),
            ChartDataType.OverallCompanyIndicators => new OverallCompanyIndicatorsChartDataProvider(),
            _ => throw new ArgumentOutOfRangeException(nameof(chartDataType), chartDataType, null)
        };
    }
}
