/*
 * Maps a numeric risk value to its level, the level text and a background color by calling
 * RiskLevelDescription.Resolve and unpacking the result into a tuple.
 */
using System.Drawing;
using RiskManagement.Reporting.Interfaces.Enums;
using RiskManagement.Reporting.Interfaces.Helpers;

namespace RiskManagement.Reporting.Interfaces.Services;

public class RiskLevelResolver : IRiskLevelResolver
{
    public (RiskLevel Level, string RiskLevel, Color Color) Resolve(double value)
    {
        var description = RiskLevelDescription.Resolve(value);

        return (description.Level, description.RiskLevel, description.BackgroundColor);
    }
}
