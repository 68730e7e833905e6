/*
 * Exposes the available report providers as a read-only collection.
 */
using RiskManagement.Reporting.Interfaces.Abstractions;

namespace RiskManagement.Reporting.Interfaces;

public interface IReportingManager
{
    IReadOnlyCollection<IReportProvider> ReportProviders { get; }
}
