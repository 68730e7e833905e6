/*
 * Exposes the single numeric value that dangers are sorted by.
 */
namespace RiskManagement.Reporting.Interfaces;

public interface IReportDangerSortBasis
{
    double Value { get; }
}
