/*
 * Turns an exposure score into a Russian description of how often exposure happens, using
 * inclusive upper bounds in rising order; e.g. 1.5 fails ≤0.5 and ≤1 and returns the monthly band.
 */
namespace RiskManagement.Reporting.Interfaces.Helpers;

public static class ExposureLevelDescription
{
    public static string Resolve(double value)
    {
        if (value <= 0.5)
        {
            return "Очень редко (до 1 раза в год)";
        }
            
        if (value <= 1)
        {
            return "Редко (ежегодно – до 11 раз в год)";
        }
            
        if (value <= 2)
        {
            return "Иногда (ежемесячно – до 3 раз в месяц)";
        }
            
        if (value <= 3)
        {
            return "От случая к случаю (еженедельно – до 6 раз в неделю)";
        }
            
        if (value <= 6)
        {
            return "Регулярно (ежедневно)";
        }

        // Scores above 6, and NaN because every comparison with it is false, get this
        // constant-exposure text.
        return "Постоянно (чаще 1 раза в день или более 50 % времени смены)";
    }
}
