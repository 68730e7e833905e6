/*
 * Records one danger's estimate within a department, keeping the danger's id and name as plain
 * values along with the per-workplace estimates and the chosen measures.
 */
namespace RiskManagement.Entities.Company.Estimate;

using System.Collections.Generic;
using Wrappers;

public class DepartmentDangerRiskEstimate
{
    public ulong Id { get; set; }

    public ulong DangerId { get; set; }

    public string DangerName { get; set; } = null!;

    public virtual IList<WorkplaceDangerRiskEstimate> WorkplaceDangerRiskEstimates { get; set; } = new List<WorkplaceDangerRiskEstimate>();

    public virtual IList<MeasureWrapper> Measures { get; set; } = new List<MeasureWrapper>();

    public double IntegralValue { get; set; }
}
