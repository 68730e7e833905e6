/*
 * Produces one filled Word risk-estimation card per workplace that has dangers, and returns the
 * paths of the written files. BuildAsync reads the .docx template once and calls GetCards to turn
 * the company into EstimationCard records. For each card, GetMarks turns the card into named
 * template elements, and the generation service renders them. GetCards computes per-danger factors
 * and workplace-wide averages. GetMarks formats them into tables and verbal summaries through the
 * injected formatter and the level-description resolvers.
 */
using MelviZo.Infrastructure.Common.Helpers;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces;
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;
using RiskManagement.Reporting.Interfaces.Exceptions;
using RiskManagement.Reporting.Interfaces.Helpers;
using RiskManagement.Reporting.Interfaces.Model;
using RiskManagement.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Company = RiskManagement.Entities.Company.Company;
using Model = RiskManagement.Reporting.Interfaces.Model;
using Report = RiskManagement.Reporting.Interfaces.Abstractions.Report;

namespace Module.Reporting.Earth.Builders;

internal class EstimationCardReportBuilder : IReportBuilder
{
    /// <summary>
    /// Collaborators supplied through the constructor: template rendering, value formatting, danger
    /// ordering, commission fields and commission lookup.
    /// </summary>
    private readonly IReportGenerationService _reportGenerationService;
    private readonly IOutputValueFormatter _outputValueFormatter;
    private readonly IReportDangerSorter _reportDangerSorter;
    private readonly IReportElementsHelper _reportElementsHelper;
    private readonly IReportCardRecordHelper _reportCardRecordHelper;

    /// <summary>
    /// Every access builds a new Report instance; the fixed Id, display name and template file name
    /// are what callers and BuildAsync read.
    /// </summary>
    public static Report Report =>
        new()
        {
            Id = new Guid("E82D602F-A6A9-4068-8F54-F10C24C531B9"),
            Name = "Карта оценки профессиональных рисков",
            TemplateName = "Карта_оценки_рисков.docx"
        };

    public EstimationCardReportBuilder(
        IReportGenerationService reportGenerationService,
        IOutputValueFormatter outputValueFormatter,
        IReportDangerSorter reportDangerSorter,
        IReportElementsHelper reportElementsHelper,
        IReportCardRecordHelper reportCardRecordHelper)
    {
        _reportGenerationService = reportGenerationService;
        _outputValueFormatter = outputValueFormatter;
        _reportDangerSorter = reportDangerSorter;
        _reportElementsHelper = reportElementsHelper;
        _reportCardRecordHelper = reportCardRecordHelper;
    }

    /// <summary>
    /// Returns file paths in generation order: for each card, every report the service produced for
    /// it. The list is empty when no workplace has dangers.
    /// </summary>
    public async Task<IReadOnlyCollection<string>> BuildAsync(Company company, IReadOnlyDictionary<string, object> externalData)
    {
        var result = new List<string>();

        var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        // The template bytes are read once and reused for every card instead of being re-read per
        // workplace.
        var templateBinary = await File.ReadAllBytesAsync(TemplatePath.Resolve(Report.TemplateName, assemblyPath));

        var cards = GetCards(company);

        foreach (var card in cards)
        {
            // A fresh Template object is wrapped around the same byte array for each card.
            var template = new MelviZo.Infrastructure.ReportGenerationService.Interfaces.Template(Report.Name, templateBinary);

            var reports = await _reportGenerationService.ProcessAsync(template, GetMarks(card, externalData), ReportOutputFormat.Docx);

            // Output goes to the system temp directory.
            var directory = Path.GetTempPath();

            foreach (var report in reports)
            {
                // The raw name is made file-system valid before ".docx" is appended. ToUniqueName
                // receives the paths already collected, so several reports for the same card, or
                // workplaces with equal names, get distinct paths.
                var outputFileName = Path.Combine(directory, $"Карта_оценки__подразделение_{card.Department.Name}__номер_{card.Number}__место_{card.Workplace.WorkplaceName}".GetValidFileName() + ".docx").ToUniqueName(() => result);

                await File.WriteAllBytesAsync(outputFileName, report.Body);

                result.Add(outputFileName);
            }
        }

        return result;
    }

    /// <summary>
    /// Cards are produced only for workplaces whose Dangers is non-null and non-empty, and they
    /// follow department then workplace order. Each card is a copy of one base card with the shared
    /// company block, so all cards carry the same Company and Commission data.
    /// </summary>
    private IReadOnlyCollection<EstimationCard> GetCards(Company company)
    {
        var result = new List<EstimationCard>();

        var workplaces = company.Departments.SelectMany(o => o.Workplaces);

        var card = new EstimationCard
        {
            Company = new Model.Company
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
                Commission = _reportCardRecordHelper.GetCommission(company)
            }
        };

        foreach (var workplace in workplaces)
        {
            if (workplace.Dangers?.Any() ?? false)
            {
                // Finds the department owning this workplace by Id. Because the workplace came
                // from the departments' own lists, a match exists.
                var department = company.Departments.First(o => o.Workplaces.Any(p => p.Id == workplace.Id));

                // Averages the first consequence factor of each danger that has one; dangers
                // without any are excluded rather than counted as zero. For factors 2 and 4 the
                // average is 3. DefaultIfEmpty makes the average 0 when no danger has a value. The
                // two lines below do the same for exposure and frequency.
                var overallConsequencesValue = workplace.Dangers.Where(o => o.Consequences.Any()).Select(o => o.Consequences.First().Factor).DefaultIfEmpty().Average();
                var overallExposureValue = workplace.Dangers.Where(o => o.Exposures.Any()).Select(o => o.Exposures.First().Factor).DefaultIfEmpty().Average();
                var overallFrequencyValue = workplace.Dangers.Where(o => o.Frequencies.Any()).Select(o => o.Frequencies.First().Factor).DefaultIfEmpty().Average();

                // Builds the report dangers for one danger wrapper. It keeps shared estimates for
                // that danger that also have an estimate for this workplace, then takes the first
                // per DangerId, so there is at most one result per wrapper. A missing frequency,
                // exposure, consequence or workplace estimate raises ReportingException naming the
                // workplace. This happens when the sequence is enumerated, not when the function
                // is called.
                IEnumerable<Danger> getWorkplaceDangers(DangerWrapper o) =>
                    company.RiskEstimate.SharedDangerRiskEstimates.
                        Where(p => p.DangerId == o.Id && (p.WorkplaceDangerRiskEstimates.Any(q => q.WorkplaceId == workplace.Id))).
                        GroupBy(p => p.DangerId).
                        Select(p => p.First()).
                        Select(p =>
                            new Danger
                            {
                                Name = p.DangerName,
                                Measures = o.Measures.Select(q => q.Value).ToArray(),
                                EstimateObjects = o.EstimateObjects.Select(q => q.Value).ToArray(),
                                Sources = o.DangerSources.Select(q => q.Value).ToArray(),
                                Frequency = (o.Frequencies.FirstOrDefault() ?? throw new ReportingException($"Некорректное описание опасности (частота) для рабочего места \"{workplace.Name}\"")).Factor,
                                Exposure = (o.Exposures.FirstOrDefault() ?? throw new ReportingException($"Некорректное описание опасности (подверженность) для рабочего места \"{workplace.Name}\"")).Factor,
                                Consequences = (o.Consequences.FirstOrDefault() ?? throw new ReportingException($"Некорректное описание опасности (последствия) для рабочего места \"{workplace.Name}\"")).Factor,
                                Value = (p.WorkplaceDangerRiskEstimates.FirstOrDefault(q => q.WorkplaceId == workplace.Id) ?? throw new ReportingException($"Некорректное описание опасности (оценка) для рабочего места \"{workplace.Name}\"")).Value
                            });

                // A record with-expression copies the base card, so each added card is a separate
                // object with its own workplace fields.
                card = card with
                {
                    Number = workplace.Code,
                    Workplace = new()
                    {
                        WorkplaceName = workplace.Name,
                        ProfstandardWorkplaceName = workplace.ProfStandardCode?.Description,
                        ClassifierCode = workplace.ClassifierCode,
                        EmployeeCount = workplace.EmployeeCount
                    },
                    Department = new Model.Department
                    {
                        Name = department.Name,
                        Address = department.Address
                    },
                    Dangers =
                        (from danger in _reportDangerSorter.Sort(
                            (from o in workplace.Dangers
                             from p in getWorkplaceDangers(o)
                             select (IReportDangerSortBasis)p))
                         select (Danger)danger).ToArray(),
                    DangerFactors =
                        (from o in workplace.Dangers.SelectMany(o => o.DangerFactors).GroupBy(o => o.Value)
                         select new DangerFactor
                         {
                             // Factors are grouped by name. Sources from all dangers sharing that
                             // factor name are merged, de-duplicated and sorted alphabetically.
                             Name = o.Key,
                             DangerSources = o.SelectMany(p => p.DangerSources).Select(p => p.Value).Distinct().OrderBy(p => p).ToArray()
                         }).ToArray(),
                    OverallConsequencesValue = overallConsequencesValue,
                    OverallExposureValue = overallExposureValue,
                    OverallFrequencyValue = overallFrequencyValue,
                    OverallDangerEstimate = overallConsequencesValue * overallExposureValue * overallFrequencyValue
                };

                result.Add(card);
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the flat list of template elements: scalar fields, two repeating table blocks, the
    /// verbal workplace summary, two date fields and the commission fields added last by the
    /// helper.
    /// </summary>
    private IReportElement[] GetMarks(EstimationCard card, IReadOnlyDictionary<string, object> externalData)
    {
        var result = new List<IReportElement>
        {
            new SimpleFieldElement("CompanyName", card.Company.Name),
            new SimpleFieldElement("CompanyInn", card.Company.Inn),
            new SimpleFieldElement("CompanyOkpo", card.Company.Okpo),
            new SimpleFieldElement("CompanyOkogu", card.Company.Okogu),
            new SimpleFieldElement("CompanyOkved", card.Company.Okved),
            new SimpleFieldElement("CompanyOkato", card.Company.Okato),
            new SimpleFieldElement("CompanyAddress", card.Company.Address),
            new SimpleFieldElement("Email", card.Company.Email),
            new SimpleFieldElement("ChiefName", card.Company.ChiefName),
            new SimpleFieldElement("CardNumber", card.Number),
            new SimpleFieldElement("EmployeePositionByProfstandard", _outputValueFormatter.Format(card.Workplace.ProfstandardWorkplaceName)),
            new SimpleFieldElement("EmployeePositionByUser", _outputValueFormatter.Format(card.Workplace.WorkplaceName)),
            new SimpleFieldElement("WorkplaceClassifierCode", card.Workplace.ClassifierCode),
            new SimpleFieldElement("DepartmentName", card.Department.Name),
            new SimpleFieldElement("EmployeeCount", card.Workplace.EmployeeCount.ToString())
        };

        // The counter is captured by the deferred query below. Numbers are assigned only when the
        // query is enumerated, so the ToArray after it fixes the rows as 1, 2, 3 in factor order.
        var rowNumber = 1;

        var workplaceActivityMarks =
            from o in card.DangerFactors
            select new IReportElement[]
            {
                new SimpleFieldElement("ActivityTableRowNum", (rowNumber++).ToString()),
                new SimpleFieldElement("ActivityTableFactorName", _outputValueFormatter.Format(o.Name)),
                new SimpleFieldElement("ActivityTableDangerSources", _outputValueFormatter.Format(o.DangerSources))
            };

        // Materialising here consumes the counter once; enumerating the query again would continue
        // numbering from where it stopped.
        result.Add(new RepeatingBlockElement("ActivityTableRow", workplaceActivityMarks.ToArray()));

        // Resets the shared counter so the danger table also starts at 1.
        rowNumber = 1;

        // One row per danger in the sorter's order. The risk-level placeholder carries only a
        // background colour chosen from the danger's estimate value, with empty text.
        var workplaceDangerMarks =
            from o in card.Dangers
            select new IReportElement[]
            {
                new SimpleFieldElement("DangerTableRowNum", (rowNumber++).ToString()),
                new SimpleFieldElement("DangerTableDangerName", _outputValueFormatter.Format(o.Name)),
                new SimpleFieldElement("DangerTableEstimateObjects", _outputValueFormatter.Format(o.EstimateObjects)),
                new SimpleFieldElement("DangerTableDangerSources", _outputValueFormatter.Format(o.Sources)),
                new SimpleFieldElement("DangerTableMeasures", _outputValueFormatter.Format(o.Measures)),
                new ColoredFieldElement("DangerTableRiskLevelPholder", string.Empty, RiskLevelDescription.Resolve(o.Value).BackgroundColor),
                new SimpleFieldElement("DangerTableRiskLevel", BuildVerbalDangerEstimate(o))
            };

        result.Add(new RepeatingBlockElement("DangerTableRow", workplaceDangerMarks.ToArray()));
        result.Add(new SimpleFieldElement("VerbalWorkplaceRiskEstimate", BuildVerbalWorkplaceRiskEstimate(card)));
        // Both date fields take the same ReportDate value. A missing key throws
        // KeyNotFoundException from the dictionary indexer.
        result.Add(new SimpleFieldElement("Date", _outputValueFormatter.Format(externalData["ReportDate"])));
        result.Add(new SimpleFieldElement("Date2", _outputValueFormatter.Format(externalData["ReportDate"])));

        _reportElementsHelper.FillCommissionElements(card.Company.Commission, result);

        return result.ToArray();
    }

    /// <summary>
    /// Returns four lines joined by Environment.NewLine: probability, exposure, consequences and
    /// class. Each gives the resolved level description followed by the raw value formatted with
    /// the argument 2.
    /// </summary>
    private string BuildVerbalDangerEstimate(Danger danger)
    {
        return string.Join(Environment.NewLine, new string[]
        {
            $"Вероятность: {FrequencyLevelDescription.Resolve(danger.Frequency)} ({_outputValueFormatter.Format(danger.Frequency, 2)}).",
            $"Подверженность: {ExposureLevelDescription.Resolve(danger.Exposure)} ({_outputValueFormatter.Format(danger.Exposure, 2)}).",
            $"Последствия: {ConsequenceLevelDescription.Resolve(danger.Consequences)} ({_outputValueFormatter.Format(danger.Consequences, 2)}).",
            $"Класс: {RiskLevelDescription.Resolve(danger.Value).RiskLevel} ({_outputValueFormatter.Format(danger.Value, 2)})."
        });
    }

    /// <summary>
    /// Values are rounded to three decimals before both formatting and level resolution. The
    /// reported class therefore matches the printed rounded value rather than the unrounded
    /// average.
    /// </summary>
    private string BuildVerbalWorkplaceRiskEstimate(EstimationCard card)
    {
        var value = Math.Round(card.OverallDangerEstimate, 3);
        var frequency = Math.Round(card.OverallFrequencyValue, 3);
        var exposure = Math.Round(card.OverallExposureValue, 3);
        var consequences = Math.Round(card.OverallConsequencesValue, 3);

        return $"Воз{_outputValueFormatter.Format(value, 3)} (Вр{_outputValueFormatter.Format(frequency, 3)}x" +
            $"Пд{_outputValueFormatter.Format(exposure, 3)}x" +
            $"Пс{_outputValueFormatter.Format(consequences, 3)}). " +
            $"Вероятность: {FrequencyLevelDescription.Resolve(frequency)}. " +
            $"Подверженность: {ExposureLevelDescription.Resolve(exposure)}. " +
            $"Последствия: {ConsequenceLevelDescription.Resolve(consequences)}. " +
            $"Класс: {RiskLevelDescription.Resolve(value).RiskLevel}.";
    }
}
