/*
 * Members are declared from least to most severe, matching RiskLevelDescription's rising
 * thresholds.
 */
namespace RiskManagement.Reporting.Interfaces.Enums;

public enum RiskLevel
{
    Low,
    Minor,
    Major,
    Severe,
    Critical
}
