/*
 * Builds the hazard-registry Word report for a company: it loads a template file, fills it with
 * marks, and saves each resulting document to the temp folder. BuildAsync reads the template and
 * passes it to the report generation service together with the marks from GetMarks. It then writes
 * each returned document to disk and returns the file paths. GetMarks collects the company's
 * details, one repeating row per shared danger estimate, the report date and the commission
 * elements.
 */
using System.Reflection;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using RiskManagement.Entities.Company;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;
using RiskManagement.Reporting.Interfaces.Enums;
using RiskManagement.Reporting.Interfaces.Helpers;
using Report = RiskManagement.Reporting.Interfaces.Abstractions.Report;

namespace Module.Reporting.Earth.Builders;

internal class DangerRegistryReportBuilder : IReportBuilder
{
    private readonly IReportGenerationService _reportGenerationService;
    private readonly IOutputValueFormatter _outputValueFormatter;
    private readonly IReportElementsHelper _reportElementsHelper;
    private readonly IReportCardRecordHelper _reportCardRecordHelper;

    /// <summary>
    /// This is an expression-bodied property, so each access builds a new Report. BuildAsync reads
    /// it twice, once for the template name and once for the template name passed to Template.
    /// </summary>
    public static Report Report => new()
    {
        Id = new Guid("5208E5A1-9549-40B2-BBEE-6033BFF9B788"),
        Name = "Реестр опасностей",
        TemplateName = "Реестр_опасностей.docx"
    };

    public DangerRegistryReportBuilder(IReportGenerationService reportGenerationService,
        IOutputValueFormatter outputValueFormatter,
        IReportElementsHelper reportElementsHelper,
        IReportCardRecordHelper reportCardRecordHelper)
    {
        _reportGenerationService = reportGenerationService;
        _outputValueFormatter = outputValueFormatter;
        _reportElementsHelper = reportElementsHelper;
        _reportCardRecordHelper = reportCardRecordHelper;
    }

    public async Task<IReadOnlyCollection<string>> BuildAsync(Company company,
        IReadOnlyDictionary<string, object> externalData)
    {
        // The template path is resolved against the folder of the executing assembly, so the docx
        // file has to ship next to this module's DLL.
        var assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var templateData = await File.ReadAllBytesAsync(
            TemplatePath.Resolve(Report.TemplateName, assemblyFolder)
        );
        var template = new Template(Report.Name, templateData);
        // All marks are built once, before processing starts. The service may return several
        // documents, and each of them is written out below.
        var reports = await _reportGenerationService.ProcessAsync(template, GetMarks(company, externalData));
        var result = new List<string>();

        foreach (var report in reports)
        {
            // Output goes to the system temp folder under the name chosen by the service.
            // WriteAllBytesAsync overwrites any existing file with that name, and the caller is
            // left holding the returned paths.
            var outputFileName = Path.Combine(Path.GetTempPath(), report.FileName);
            await File.WriteAllBytesAsync(outputFileName, report.Body);
            result.Add(outputFileName);
        }

        return result;
    }

    private IReportElement[] GetMarks(Company company, IReadOnlyDictionary<string, object> externalData)
    {
        var list = new List<IReportElement>
        {
            new SimpleFieldElement("CompanyName", company.Name),
            new SimpleFieldElement("CompanyInn", company.Inn),
            new SimpleFieldElement("CompanyOkpo", company.Okpo),
            new SimpleFieldElement("CompanyOkogu", company.Okogu),
            new SimpleFieldElement("CompanyOkved", company.Okved),
            new SimpleFieldElement("CompanyOkato", company.Okato),
            new SimpleFieldElement("CompanyAddress", company.Address),
            new SimpleFieldElement("Email", company.Email),
            new SimpleFieldElement("ChiefName", company.ChiefName)
        };
        // The lambda captures rowNumber and increments it only when the query is enumerated. The
        // ToArray call on the Row block enumerates it exactly once, so rows are numbered 1, 2, 3
        // in the order of SharedDangerRiskEstimates.
        int rowNumber = 1;
        var rows = company.RiskEstimate.SharedDangerRiskEstimates.Select(o =>
        {
            // For example, two workplace estimates with 3 and 2 employees give "5/2"
            // (employees/workplaces). Only the column that matches the resolved risk level shows
            // "5/2", and the other four show "0/0".
            var employeeCount = o.WorkplaceDangerRiskEstimates.Sum(p => p.EmployeeCount);
            var employeePerWorkplace = $"{employeeCount}/{o.WorkplaceDangerRiskEstimates.Count()}";
            var riskIndex = RiskLevelDescription.Resolve(o.IntegralValue);

            return new IReportElement[]
            {
                new SimpleFieldElement("RowNum", (rowNumber++).ToString()),
                new SimpleFieldElement("DangerName", _outputValueFormatter.Format(o.DangerName)),
                new SimpleFieldElement("EmployeePerWorkplace", employeePerWorkplace),
                new SimpleFieldElement("LowRiskValuePerWorkplace",
                    riskIndex.Level == RiskLevel.Low ? employeePerWorkplace : "0/0"),
                new SimpleFieldElement("MinorRiskValuePerWorkplace",
                    riskIndex.Level == RiskLevel.Minor ? employeePerWorkplace : "0/0"),
                new SimpleFieldElement("MajorRiskValuePerWorkplace",
                    riskIndex.Level == RiskLevel.Major ? employeePerWorkplace : "0/0"),
                new SimpleFieldElement("SevereRiskValuePerWorkplace",
                    riskIndex.Level == RiskLevel.Severe ? employeePerWorkplace : "0/0"),
                new SimpleFieldElement("CriticalRiskValuePerWorkplace",
                    riskIndex.Level == RiskLevel.Critical ? employeePerWorkplace : "0/0"),
                new SimpleFieldElement("IntegralValue", _outputValueFormatter.Format(Math.Round(o.IntegralValue, 2),2)),
            };
        });
        list.Add(new RepeatingBlockElement("Row", rows.ToArray()));
        // ReportDate must be present in externalData, because the dictionary indexer throws if the
        // key is missing. The same formatted date fills both Date and Date2.
        list.Add(new SimpleFieldElement("Date", _outputValueFormatter.Format(externalData["ReportDate"])));
        list.Add(new SimpleFieldElement("Date2", _outputValueFormatter.Format(externalData["ReportDate"])));
        var commission = _reportCardRecordHelper.GetCommission(company);
        // The helper appends the commission elements to this same list, so they come after the
        // Date marks in the returned array.
        _reportElementsHelper.FillCommissionElements(commission, list);

        return list.ToArray();
    }
}
