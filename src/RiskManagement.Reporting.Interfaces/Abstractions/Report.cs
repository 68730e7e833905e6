namespace RiskManagement.Reporting.Interfaces.Abstractions;

/// <summary>
/// Описание отчёта, формируемого провайдером.
/// </summary>
public record Report
{
    /// <summary>
    /// As a record with init-only members, a Report compares by Id, Name and TemplateName together.
    /// </summary>
    public Guid Id { get; init; }

    public string Name { get; init; } = default!;

    public string TemplateName { get; init; } = default!;
}
