/*
 * Chart payload whose series collection defaults to empty rather than null.
 */
namespace RiskManagement.Application.Interfaces.Model;

public class ChartData
{
    public IReadOnlyCollection<ChartSeries> Series { get; set; } = Array.Empty<ChartSeries>();
}
