/*
 * Adds report elements describing a commission to the list the caller passes in, rather than
 * returning a new list.
 */
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using RiskManagement.Reporting.Interfaces.Model;

namespace RiskManagement.Reporting.Interfaces;

public interface IReportElementsHelper
{
    void FillCommissionElements(Commission commission, List<IReportElement> elements);
}
