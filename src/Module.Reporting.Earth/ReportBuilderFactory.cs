/*
 * Maps report descriptors to the builder that produces them and lists the reports this module
 * supports. It holds the shared services needed by the builders and passes them to each new
 * builder in its constructor.
 */
namespace Module.Reporting.Earth;

using Builders;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;
using RiskManagement.Reporting.Interfaces.Exceptions;
using Report = RiskManagement.Reporting.Interfaces.Abstractions.Report;

internal class ReportBuilderFactory
{
    private readonly IReportGenerationService _reportGenerationService;
    private readonly IOutputValueFormatter _outputValueFormatter;
    private readonly IReportDangerSorter _reportDangerSorter;
    private readonly IReportElementsHelper _reportElementsHelper;
    private readonly IReportCardRecordHelper _reportCardRecordHelper;

    public ReportBuilderFactory(IReportGenerationService reportGenerationService, IOutputValueFormatter outputValueFormatter, IReportDangerSorter reportDangerSorter, IReportElementsHelper reportElementsHelper, IReportCardRecordHelper reportCardRecordHelper)
    {
        _reportGenerationService = reportGenerationService;
        _outputValueFormatter = outputValueFormatter;
        _reportDangerSorter = reportDangerSorter;
        _reportElementsHelper = reportElementsHelper;
        _reportCardRecordHelper = reportCardRecordHelper;
    }

    /// <summary>
    /// Matches on Id against each builder's static descriptor. Each call returns a new builder
    /// instance.
    /// </summary>
    public IReportBuilder Create(Report report)
    {
        if (report.Id == ActionPlanReportBuilder.Report.Id)
        {
            return new ActionPlanReportBuilder(_reportGenerationService, _outputValueFormatter, _reportElementsHelper, _reportCardRecordHelper);
        }

        if (report.Id == DangerRegistryReportBuilder.Report.Id)
        {
            return new DangerRegistryReportBuilder(_reportGenerationService, _outputValueFormatter, _reportElementsHelper, _reportCardRecordHelper);
        }

        // Only the estimation-card builder receives the danger sorter.
        if (report.Id == EstimationCardReportBuilder.Report.Id)
        {
            return new EstimationCardReportBuilder(_reportGenerationService, _outputValueFormatter, _reportDangerSorter, _reportElementsHelper, _reportCardRecordHelper);
        }
        // This is reached when the Id matches none of the three builders. The exception message
        // uses the requested report's Name.
        throw new ReportingException($"Не найден обработчик для отчёта \"{report.Name}\"");
    }

    /// <summary>
    /// Each entry here needs a matching branch in Create; otherwise a listed report would fail with
    /// ReportingException when built.
    /// </summary>
    public IReadOnlyCollection<Report> GetReports()
    {
        return new[]
        {
            ActionPlanReportBuilder.Report,
            DangerRegistryReportBuilder.Report,
            EstimationCardReportBuilder.Report
        };
    }
}
