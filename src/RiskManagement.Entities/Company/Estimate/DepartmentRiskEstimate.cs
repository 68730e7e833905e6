/*
 * Groups the danger risk estimates of one department, identified by id and name. The list starts
 * empty rather than null.
 */
namespace RiskManagement.Entities.Company.Estimate;

using System.Collections.Generic;

public class DepartmentRiskEstimate
{
    public ulong DepartmentId { get; set; }

    public string DepartmentName { get; set; } = null!;

    public IList<DepartmentDangerRiskEstimate> DangerRiskEstimates { get; set; } = new List<DepartmentDangerRiskEstimate>();
}
