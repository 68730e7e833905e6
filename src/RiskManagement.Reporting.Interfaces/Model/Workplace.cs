/*
 * Describes a workplace with its classifier code, the matching professional-standard workplace
 * name, and an employee count that, being a uint, cannot be negative.
 */
namespace RiskManagement.Reporting.Interfaces.Model;

public record Workplace
{
    public string WorkplaceName { get; init; } = default!;

    public string ClassifierCode { get; init; } = default!;

    /// <summary>
    /// Соответствующее рабочее место из профстандарта
    /// </summary>
    public string ProfstandardWorkplaceName { get; init; } = default!;
    
    public uint EmployeeCount { get; init; } = default!;
}
