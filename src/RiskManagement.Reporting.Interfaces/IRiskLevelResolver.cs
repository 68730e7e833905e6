/*
 * Has the same tuple shape as RiskLevelDescription.Resolve, except that the colour element is
 * named Color.
 */
using System.Drawing;
using RiskManagement.Reporting.Interfaces.Enums;

namespace RiskManagement.Reporting.Interfaces;

public interface IRiskLevelResolver
{
    (RiskLevel Level, string RiskLevel, Color Color) Resolve(double value);
}
