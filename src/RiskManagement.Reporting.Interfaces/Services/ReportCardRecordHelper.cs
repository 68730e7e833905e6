/*
 * Copies the company's active commission into the reporting model, keeping only the names and
 * posts of the chairman and members.
 */
using RiskManagement.Reporting.Interfaces.Model;

namespace RiskManagement.Reporting.Interfaces.Services;

public class ReportCardRecordHelper : IReportCardRecordHelper
{
    public Commission GetCommission(RiskManagement.Entities.Company.Company company)
    {
        var commission = company.ActiveCommission;

        // Without an active commission the method returns null, so callers must check for it.
        if (commission is null)
        {
            return null;
        }

        // A missing chairman stays null. Members keep the order of OrderedMembers and are
        // materialised into an array.
        return new Commission
        {
            Chairman = commission.Chairman is null ? null : new Employee { Name = commission.Chairman.Name, Post = commission.Chairman.Post },
            Members = commission.OrderedMembers.Select(o => new Employee { Name = o.Employee.Name, Post = o.Employee.Post }).ToArray()
        };
    }
}
