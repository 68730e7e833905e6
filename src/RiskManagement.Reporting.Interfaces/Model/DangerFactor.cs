/*
 * Pairs a danger factor name with the sources it comes from.
 */
using System.Collections.Generic;

namespace RiskManagement.Reporting.Interfaces.Model;

public record DangerFactor
{
    public string Name { get; init; } = default!;

    public IReadOnlyCollection<string> DangerSources { get; init; } = default!;
}
