/*
 * One labelled integer value, where the creator must set Label.
 */
namespace RiskManagement.Application.Interfaces.Model;

public class ChartPoint
{
    public string Label { get; set; } = null!;

    public int Value { get; set; }
}
