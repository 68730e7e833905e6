/*
 * Turns a consequence severity score into a Russian description; bounds are inclusive and checked
 * in rising order, so the first one not exceeded wins, e.g. 5 fails ≤1 and ≤3, then matches the ≤7
 * disability band.
 */
namespace RiskManagement.Reporting.Interfaces.Helpers;

public static class ConsequenceLevelDescription
{
    public static string Resolve(double value)
    {
        // Zero and negative scores also land in this lightest band.
        if (value <= 1)
        {
            return "Легкая травма, достаточно оказания первой помощи";
        }
            
        if (value <= 3)
        {
            return "Случаи временной нетрудоспособности";
        }
            
        if (value <= 7)
        {
            return "Потеря трудоспособности, инвалидность, профзаболевания";
        }
            
        if (value <= 15)
        {
            return "Очень тяжелые, один смертельный случай";
        }
            
        if (value <= 40)
        {
            return "Разрушения, есть жертвы";
        }
            
        return "Катастрофы, много жертв";
    }
}
