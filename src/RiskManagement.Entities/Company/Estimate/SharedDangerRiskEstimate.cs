/*
 * Holds, for one danger, its per-workplace estimates, its measures and an IntegralValue. This
 * class stores that value but does not compute it, and both lists start empty.
 */
namespace RiskManagement.Entities.Company.Estimate;

using System.Collections.Generic;
using Wrappers;

public class SharedDangerRiskEstimate
{
    public ulong DangerId { get; set; }

    public string DangerName { get; set; } = null!;

    public IList<WorkplaceDangerRiskEstimate> WorkplaceDangerRiskEstimates { get; set; } = new List<WorkplaceDangerRiskEstimate>();

    public IList<MeasureWrapper> Measures { get; set; } = new List<MeasureWrapper>();

    public double IntegralValue { get; set; }
}
