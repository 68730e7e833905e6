/*
 * Holds an employee's name and post as init-only strings.
 */
namespace RiskManagement.Reporting.Interfaces.Model;

public record Employee
{
    public string Name { get; init; } = default!;
    public string Post { get; init; } = default!;
}
