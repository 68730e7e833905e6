/*
 * Returns the chart data provider for a requested ChartDataType.
 */
using RiskManagement.Application.Interfaces.Enums;

namespace RiskManagement.Application.Interfaces;

public interface ICompanyChartDataProviderFactory
{
    ICompanyChartDataProvider Create(ChartDataType chartDataType);
}
