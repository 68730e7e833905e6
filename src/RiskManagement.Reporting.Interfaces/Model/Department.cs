/*
 * Describes a department by name and address together with its workplaces; unlike the other
 * properties, Workplaces can be replaced after construction.
 */
using System.Collections.Generic;

namespace RiskManagement.Reporting.Interfaces.Model;

public record Department
{
    public string Name { get; init; } = default!;
    public string Address { get; init; } = default!;

    public IReadOnlyCollection<Workplace> Workplaces { get; set; } = default!;
}
