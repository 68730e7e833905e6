using System.Collections.Generic;

namespace RiskManagement.Reporting.Interfaces.Model.Cards;

/// <summary>
/// Members are null unless set in an initializer, since default! only silences nullability
/// warnings.
/// </summary>
public record ActionPlanCard
{
    /// <summary>
    /// Компания
    /// </summary>
    public Company Company { get; init; } = default!;
    
    /// <summary>
    /// Подразделение
    /// </summary>
    public Department Department { get; init; } = default!;

    /// <summary>
    /// Перечень мер
    /// </summary>
    public IReadOnlyCollection<MeasureItem> MeasureItems { get; init; } = default!;
}
