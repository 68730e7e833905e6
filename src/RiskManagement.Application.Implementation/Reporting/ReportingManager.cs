/*
 * Holds the injected report providers as an array built once at construction, so later reads do
 * not re-enumerate the injected sequence.
 */
using System.Collections.Generic;
using System.Linq;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;

namespace RiskManagement.Application.Implementation.Reporting;

public class ReportingManager : IReportingManager
{
    public IReadOnlyCollection<IReportProvider> ReportProviders { get; }

    public ReportingManager(IEnumerable<IReportProvider> reportProviders)
    {
        ReportProviders = reportProviders.ToArray();
    }
}
