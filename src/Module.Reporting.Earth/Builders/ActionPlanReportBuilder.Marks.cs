/*
 * Builds the element list for one action plan card. It first adds the company details and the
 * formatted department name as simple named fields. It then adds a repeating block with one row of
 * seven fields for each measure item, and the report date under two field names taken from the
 * external data. Last come whatever commission elements the helper adds. The company fields are
 * passed through unchanged, and the other values go through the shared output formatter.
 */
namespace Module.Reporting.Earth.Builders;

using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using RiskManagement.Reporting.Interfaces.Model.Cards;

internal partial class ActionPlanReportBuilder
{
    private IReportElement[] GetMarks(ActionPlanCard card, IReadOnlyDictionary<string, object> externalData)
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
            new SimpleFieldElement("DepartmentName", _outputValueFormatter.Format(card.Department.Name))
        };

        // The row query below captures this counter and advances it only while that query is
        // enumerated. The query is enumerated once, by ToArray, so rows are numbered 1, 2, 3 in
        // MeasureItems order.
        var rowNumber = 1;

        var measureMarks =
            from o in card.MeasureItems
            select new IReportElement[]
            {
                new SimpleFieldElement("MeasureTableRowNum", (rowNumber++).ToString()),
                new SimpleFieldElement("MeasureTableMeasureName", _outputValueFormatter.Format(o.MeasureName)),
                new SimpleFieldElement("MeasureTableDangerName", _outputValueFormatter.Format(o.DangerName)),
                new SimpleFieldElement("MeasureTableWorkplaces", _outputValueFormatter.Format(o.WorkplaceNames)),
                new SimpleFieldElement("MeasureTablePeriodicity", _outputValueFormatter.Format(o.Periodicities)),
                new SimpleFieldElement("MeasureTableResponsible", _outputValueFormatter.Format(o.Responsibles)),
                new SimpleFieldElement("MeasureTableDangerValue", _outputValueFormatter.Format(o.DangerValue, 2))
            };

        result.Add(new RepeatingBlockElement("MeasureTableRow", measureMarks.ToArray()));
        // ReportDate must be present in the external data, because the dictionary indexer throws
        // for a missing key. The same formatted value fills both Date and Date2.
        result.Add(new SimpleFieldElement("Date", _outputValueFormatter.Format(externalData["ReportDate"])));
        result.Add(new SimpleFieldElement("Date2", _outputValueFormatter.Format(externalData["ReportDate"])));

        // The list itself is handed to the helper, so anything it adds lands after the date fields
        // and before the array is taken.
        _reportElementsHelper.FillCommissionElements(card.Company.Commission, result);

        return result.ToArray();
    }
}
