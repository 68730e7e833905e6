/*
 * A report source identified by a Guid, a display name and a code name. It lists its reports and
 * produces file paths for a chosen report and company.
 */
using RiskManagement.Entities.Company;

namespace RiskManagement.Reporting.Interfaces.Abstractions;

public interface IReportProvider
{
    Guid Id { get; }

    string Name { get; }

    string CodeName { get; }

    Task<IReadOnlyCollection<string>> ProvideAsync(Report report, Company company, IReadOnlyDictionary<string, object> externalData);

    IReadOnlyCollection<Report> GetReports();
}
