/*
 * Turns a probability-of-harm score into a Russian likelihood phrase; inclusive thresholds run
 * from 0.2 up to 6 in rising order, so the first bound not exceeded wins, e.g. 0.3 returns the
 * second band.
 */
namespace RiskManagement.Reporting.Interfaces.Helpers;

public static class FrequencyLevelDescription
{
    public static string Resolve(double value)
    {
        if (value <= 0.2)
        {
            return "Почти невозможно";
        }
            
        if (value <= 0.5)
        {
            return "Можно себе представить, но невероятно";
        }
            
        if (value <= 1)
        {
            return "Невероятно";
        }
            
        if (value <= 3)
        {
            return "Нехарактерно, но возможно";
        }
            
        if (value <= 6)
        {
            return "Очень вероятно";
        }
            
        return "Ожидаемо, это случится";
    }
}
