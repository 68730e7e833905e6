/*
 * Produces the action-plan report as one Word document per company department. BuildAsync loads
 * the template file from beside the executing assembly. GetCards builds one card per department,
 * each sharing the company header and listing that department's measures. Each card goes through
 * the report generation service, and every returned body is written to a uniquely named temporary
 * file. The method returns the list of written paths.
 */
namespace Module.Reporting.Earth.Builders;

using MelviZo.Infrastructure.Common.Helpers;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;
using RiskManagement.Reporting.Interfaces.Exceptions;
using RiskManagement.Reporting.Interfaces.Helpers;
using RiskManagement.Reporting.Interfaces.Model;
using RiskManagement.Reporting.Interfaces.Model.Cards;
using RiskManagement.Utils;
using Report = RiskManagement.Reporting.Interfaces.Abstractions.Report;

internal partial class ActionPlanReportBuilder : IReportBuilder
{
    private readonly IReportGenerationService _reportGenerationService;
    private readonly IOutputValueFormatter _outputValueFormatter;
    private readonly IReportElementsHelper _reportElementsHelper;
    private readonly IReportCardRecordHelper _reportCardRecordHelper;

    /// <summary>
    /// A new descriptor is built on each access, so callers match reports by Id and never by
    /// reference. ReportBuilderFactory relies on this Id to route requests here.
    /// </summary>
    public static Report Report => new()
    {
        Id = new Guid("6E2BA10F-03EC-4037-B60A-9A5F07648E79"),
        Name = "План мероприятий по снижению профессиональных рисков",
        TemplateName = "План_мероприятий.docx"
    };

    public ActionPlanReportBuilder(IReportGenerationService reportGenerationService, IOutputValueFormatter outputValueFormatter, IReportElementsHelper reportElementsHelper, IReportCardRecordHelper reportCardRecordHelper)
    {
        _reportGenerationService = reportGenerationService;
        _outputValueFormatter = outputValueFormatter;
        _reportElementsHelper = reportElementsHelper;
        _reportCardRecordHelper = reportCardRecordHelper;
    }

    public async Task<IReadOnlyCollection<string>> BuildAsync(RiskManagement.Entities.Company.Company company, IReadOnlyDictionary<string, object> externalData)
    {
        List<string> res = new();
        // The template path is resolved against the directory of the running assembly, not the
        // current working directory.
        string assemblyPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        // The template bytes are read once and reused for every department card.
        byte[] templateBinary = await File.ReadAllBytesAsync(TemplatePath.Resolve(Report.TemplateName, assemblyPath));

        IReadOnlyCollection<ActionPlanCard> cards = GetCards(company);

        foreach (ActionPlanCard card in cards)
        {
            // Each card gets its own Template instance, but all of them wrap the same template
            // bytes.
            MelviZo.Infrastructure.ReportGenerationService.Interfaces.Template template = new(Report.Name, templateBinary);
            var data = GetMarks(card, externalData);

            IReadOnlyCollection<MelviZo.Infrastructure.ReportGenerationService.Interfaces.Report> reports = await _reportGenerationService.ProcessAsync(template, data, ReportOutputFormat.Docx);

            foreach (MelviZo.Infrastructure.ReportGenerationService.Interfaces.Report report in reports)
            {
                // The department name becomes part of the file name, so each department gets its
                // own file.
                string fileNameSuffix = $"__подразделение_{card.Department.Name}";

                string fileName = FileNameHelper.GetValidFileName($"План_мероприятий{fileNameSuffix}") + ".docx";
                // The paths collected so far are passed in, so two departments with the same name
                // do not both map to one file name.
                string outputFileName = Path.Combine(Path.GetTempPath(), fileName).ToUniqueName(() => res);
                await File.WriteAllBytesAsync(outputFileName, report.Body);
                res.Add(outputFileName);
            }
        }

        return res;
    }

    /// <summary>
    /// Returns one card per department in company.Departments order. It throws ReportingException
    /// for any department that has no risk estimate.
    /// </summary>
    private IReadOnlyCollection<ActionPlanCard> GetCards(RiskManagement.Entities.Company.Company company)
    {
        List<ActionPlanCard> cards = new();

        // The company header is built once. Each department card below copies it with a `with`
        // expression, so the nested Company object is shared by every card.
        var companyCard = new ActionPlanCard
        {
            Company = new Company
            {
                Name = company.Name,
                Address = company.Address,
                Inn = company.Inn,
                Okpo = company.Okpo,
                Okogu = company.Okogu,
                Okved = company.Okved,
                Okato = company.Okato,
                ChiefName = company.ChiefName,
                ChiefPosition = company.ChiefPosition,
                Email = company.Email,
                Commission = _reportCardRecordHelper.GetCommission(company),
            },
        };

        foreach (RiskManagement.Entities.Company.Department department in company.Departments)
        {
            // Measures come from the first department estimate whose DepartmentId matches. They
            // are deduplicated by Id, keeping the first occurrence, and sorted by their Value
            // text. If no estimate matches, the null-conditional yields null and the `?? throw` at
            // the end raises ReportingException.
            var measures = company.RiskEstimate.DepartmentRiskEstimates.FirstOrDefault(o => o.DepartmentId == department.Id)?.DangerRiskEstimates.SelectMany(o => o.Measures).GroupBy(o => o.Id).Select(o => o.First()).OrderBy(o => o.Value)
                .Select(o =>
                {
                    // Collects the danger estimates, taken from every department estimate with
                    // this DepartmentId, whose measures include this measure's Id. Each one
                    // becomes a separate row later.
                    var estimates = company.RiskEstimate.DepartmentRiskEstimates.Where(p => p.DepartmentId == department.Id).SelectMany(p => p.DangerRiskEstimates).Where(p => p.Measures.Any(q => q.Id == o.Id)).ToArray();
                    // Workplaces are linked to the measure through their own danger lists,
                    // independently of the risk estimates above.
                    var linkedWorkplaces = department.Workplaces.Where(q => q.Dangers.Any(r => r.Measures.Any(s => s.Id == o.Id))).ToArray();
                    var linkedDangers = linkedWorkplaces.SelectMany(q => q.Dangers.Where(r => r.Measures.Any(s => s.Id == o.Id))).ToArray();

                    // Workplace names, periodicities and responsibles are worked out per measure,
                    // so every estimate row of one measure carries the same lists. Blank
                    // periodicity and responsible values are dropped, and the rest are sorted and
                    // made distinct. For example, a measure linked to two danger estimates yields
                    // two rows that differ only in DangerName and DangerValue.
                    return (
                        Measure: o,
                        Estimates: estimates.Select(p => ( p.DangerName, p.IntegralValue, WorkplaceNames: linkedWorkplaces.Select(q => q.Name).OrderBy(q => q).ToArray(), Periodicities: linkedDangers.SelectMany(q => q.Measures.Where(r => r.Id == o.Id && !string.IsNullOrWhiteSpace(r.Periodicity)).Select(r => r.Periodicity!)).OrderBy(q => q).Distinct().ToArray(), Responsibles: linkedDangers.SelectMany(q => q.Measures.Where(r => r.Id == o.Id && !string.IsNullOrWhiteSpace(r.Responsible)).Select(r => r.Responsible!)).OrderBy(q => q).Distinct().ToArray()))
                    );
                }).ToArray() ?? throw new ReportingException($"Для подразделения \"{department.Name}\" не выполнена оценка опасностей");

            ActionPlanCard card = companyCard with
            {
                Department = new Department
                {
                    Name = department.Name,
                    Address = department.Address,
                    Workplaces = department.Workplaces.Select(o => new Workplace
                    {
                        WorkplaceName = o.Name,
                        ClassifierCode = o.ClassifierCode,
                        EmployeeCount = o.EmployeeCount,
                        ProfstandardWorkplaceName = o.ProfStandardCode?.Description
                    }).ToArray()
                },
                MeasureItems = measures.SelectMany(o => o.Estimates.Select(p => new MeasureItem
                {
                    MeasureName = o.Measure.Value!,
                    DangerName = p.DangerName,
                    DangerValue = p.IntegralValue,
                    WorkplaceNames = p.WorkplaceNames,
                    Periodicities = p.Periodicities,
                    Responsibles = p.Responsibles
                })).ToArray()
            };

            cards.Add(card);
        }

        return cards;
    }
}
