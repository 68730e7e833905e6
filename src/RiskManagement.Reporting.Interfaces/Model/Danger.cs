using System.Collections.Generic;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;

namespace RiskManagement.Reporting.Interfaces.Model;

/// <summary>
/// Numbers default to 0 and collections to null when not initialized; Value is stored as given and
/// is not derived from Frequency, Exposure and Consequences here.
/// </summary>
public record Danger : IReportDangerSortBasis
{
    public string Name { get; init; } = default!;
    
    public IReadOnlyCollection<string> EstimateObjects { get; init; } = default!;
    
    /// <summary>
    /// Источники
    /// </summary>
    public IReadOnlyCollection<string> Sources { get; init; } = default!;
    
    /// <summary>
    /// Меры контроля
    /// </summary>
    public IReadOnlyCollection<string> Measures { get; init; } = default!;

    /// <summary>
    /// Вероятность нанесения вреда
    /// </summary>
    public double Frequency { get; init; } = default!;
        
    /// <summary>
    /// Частота
    /// </summary>
    public double Exposure { get; init; } = default!;

    /// <summary>
    /// Тяжесть последствий
    /// </summary>
    public double Consequences { get; init; } = default!;

    /// <summary>
    /// Значимость опасности
    /// </summary>
    public double Value { get; init; } = default!;
}
