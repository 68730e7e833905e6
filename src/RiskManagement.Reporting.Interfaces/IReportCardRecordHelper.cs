/*
 * Builds the reporting Commission model from a company entity.
 */
using RiskManagement.Reporting.Interfaces.Model;

namespace RiskManagement.Reporting.Interfaces;

public interface IReportCardRecordHelper
{
    Commission GetCommission(RiskManagement.Entities.Company.Company company);
}
