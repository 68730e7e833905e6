/*
 * Maps a numeric risk value to a level, a Russian label and a colour using inclusive upper bounds:
 * ≤20 Low, ≤70 Minor, ≤200 Major, ≤400 Severe, otherwise Critical.
 */
using System.Drawing;
using RiskManagement.Reporting.Interfaces.Enums;

namespace RiskManagement.Reporting.Interfaces.Helpers;

public static class RiskLevelDescription
{
    /// <summary>
    /// For example, 70 gives Minor and 70.1 gives Major. Since NaN fails every comparison, it falls
    /// through to Critical.
    /// </summary>
    public static (RiskLevel Level, string RiskLevel, Color BackgroundColor) Resolve(double value)
    {
        if (value <= 20)
        {
            return (Enums.RiskLevel.Low, "Низкий", Color.LightGreen);
        }

        if (value <= 70)
        {
            return (Enums.RiskLevel.Minor, "Умеренный", Color.Yellow);
        }

        if (value <= 200)
        {
            return (Enums.RiskLevel.Major, "Значительный", Color.Orange);
        }

        if (value <= 400)
        {
            return (Enums.RiskLevel.Severe, "Высокий", Color.Red);
        }

        return (Enums.RiskLevel.Critical, "Критический", Color.DarkRed);
    }
}
