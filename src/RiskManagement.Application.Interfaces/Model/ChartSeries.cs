/*
 * Named sequence of chart points, with Points empty by default.
 */
namespace RiskManagement.Application.Interfaces.Model;

public class ChartSeries
{
    public string Name { get; set; } = null!;

    public IReadOnlyCollection<ChartPoint> Points { get; set; } = Array.Empty<ChartPoint>();
}
