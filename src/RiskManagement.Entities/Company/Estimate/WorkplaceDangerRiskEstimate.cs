/*
 * One workplace's estimate for a danger: its employee count, the frequency, exposure and
 * consequence wrappers, and a resulting Value that is stored here, not derived.
 */
namespace RiskManagement.Entities.Company.Estimate;

using Wrappers;

public class WorkplaceDangerRiskEstimate
{
    public ulong WorkplaceId { get; set; }

    public string WorkplaceName { get; set; } = null!;

    public uint EmployeeCount { get; set; }

    public FrequencyWrapper Frequency { get; set; } = null!;

    public ExposureWrapper Exposure { get; set; } = null!;

    public ConsequenceWrapper Consequence { get; set; } = null!;

    public double Value { get; set; }
}
