/*
 * One entry of an action plan: a measure linked to a danger and that danger's value, the
 * workplaces it covers, and periodicity and responsible lists that stay settable after
 * construction.
 */
using System.Collections.Generic;

namespace RiskManagement.Reporting.Interfaces.Model;

public record MeasureItem
{
    public string MeasureName { get; init; } = default!;
    public string DangerName { get; init; } = default!;
    public IReadOnlyCollection<string> WorkplaceNames { get; init; } = default!;
    public IReadOnlyCollection<string> Periodicities { get; set; } = default!;
    public IReadOnlyCollection<string> Responsibles { get; set; } = default!;
        
    public double DangerValue { get; init; } = default!;
}
