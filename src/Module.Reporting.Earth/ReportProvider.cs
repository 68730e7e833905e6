/*
 * Exposes this module's reports through IReportProvider. Every report request is checked against
 * the factory's list, then passed to a builder the factory creates.
 */
namespace Module.Reporting.Earth;

using RiskManagement.Entities.Company;
using RiskManagement.Reporting.Interfaces.Abstractions;
using RiskManagement.Reporting.Interfaces.Exceptions;

internal class ReportProvider : IReportProvider
{
    private readonly ReportBuilderFactory _reportBuilderFactory;

    public Guid Id => new("84F570D2-003E-49B3-8540-EF1988B562CE");

    public string Name => "Базовая отчётность";

    public string CodeName => "Земля";

    public ReportProvider(ReportBuilderFactory reportBuilderFactory)
    {
        _reportBuilderFactory = reportBuilderFactory;
    }

    public Task<IReadOnlyCollection<string>> ProvideAsync(Report report, Company company, IReadOnlyDictionary<string, object> externalData)
    {
        // Unsupported reports are rejected here with a provider-specific message, before the
        // factory is asked for a builder.
        if (GetReports().FirstOrDefault(o => o.Id == report.Id) is null)
        {
            throw new ReportingException($"Провайдер данных \"{Name}\" не поддерживает формирование отчёта \"{report.Name}\"");
        }

        // The builder's task is returned as-is, so build errors surface when the caller awaits it.
        return _reportBuilderFactory.Create(report).BuildAsync(company, externalData);
    }

    public IReadOnlyCollection<Report> GetReports()
    {
        return _reportBuilderFactory.GetReports();
    }
}
