namespace RiskManagement.Application.Interfaces;

/// <summary> Условие отбора данных для диаграммы. </summary>
public interface IChartDataSpecification<in T>
{
    /// <summary>
    /// True keeps the item. The contravariant T lets a base-type specification be used for a
    /// derived type.
    /// </summary>
    bool IsSatisfiedBy(T item);
}
