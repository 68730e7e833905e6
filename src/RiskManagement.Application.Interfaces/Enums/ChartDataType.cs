/*
 * Chooses which chart data provider the factory creates.
 */
namespace RiskManagement.Application.Interfaces.Enums;

public enum ChartDataType
{
    TotalDangersCount,
    DepartmentDangersCount,
    OverallCompanyIndicators
}
