/*
 * Turns a commission into report elements. It adds two simple fields for the chairman's post and
 * name, then one repeating block with a post and name pair for each member, all appended to the
 * caller's list.
 */
using MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements;
using RiskManagement.Reporting.Interfaces.Model;

namespace RiskManagement.Reporting.Interfaces.Services;

public class ReportElementsHelper : IReportElementsHelper
{
    public void FillCommissionElements(Commission commission, List<IReportElement> elements)
    {
        elements.Add(new SimpleFieldElement("CommissionChairmanPost", commission?.Chairman?.Post));
        elements.Add(new SimpleFieldElement("CommissionChairmanName", commission?.Chairman?.Name));
        // A null commission or null Members gives an empty block, and a null chairman gives null
        // field values, so all three elements are added in every case.
        elements.Add(new RepeatingBlockElement("CommissionMember",
            (commission?.Members ?? Array.Empty<Employee>()).Select(o => new IReportElement[]
            {
                new SimpleFieldElement("CommissionMemberPost", o.Post),
                new SimpleFieldElement("CommissionMemberName", o.Name)
            }).ToArray()));
    }
}
