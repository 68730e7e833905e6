/*
 * Formats values for reports using fixed ru-RU culture, so the decimal separator is a comma. The
 * object overload dispatches on runtime type to the string, collection and number overloads, with
 * null always becoming an empty string.
 */
using System.Globalization;
using MelviZo.Infrastructure.Common.Extensions;

namespace RiskManagement.Reporting.Interfaces.Services;

public class OutputValueFormatter : IOutputValueFormatter
{
    private static readonly CultureInfo _culture = CultureInfo.GetCultureInfo("ru-RU");

    public string Format(string value)
    {
        return value?.Trim() ?? string.Empty;
    }

    public string Format(IReadOnlyCollection<string> values)
    {
        // Null yields an empty string. Blank or whitespace entries are dropped, the rest are
        // trimmed and joined with newlines, so ["a ", " ", "b"] gives "a" and "b" on two lines.
        return values is null
            ? string.Empty
            : string.Join(Environment.NewLine, values.Where(o => !string.IsNullOrWhiteSpace(o)).Select(o => o.Trim()));
    }

    public string Format(double value, int digits)
    {
        // The value is rounded half away from zero before the "0.##"-style pattern drops trailing
        // zeros: 1.125 with 2 digits gives "1,13", and 4.5 gives "4,5". Digits outside 0–15 make
        // Math.Round throw.
        return Math.Round(value, digits, MidpointRounding.AwayFromZero).ToString("0." + new string('#', digits), _culture);
    }

    public string Format(object value)
    {
        // A float is widened and a decimal cast to double, so both get two digits. Any other type
        // falls back to ToString.
        return value switch
        {
            null => string.Empty,
            DateTime date => date.ToRusDate(),
            double number => Format(number, 2),
            float number => Format(number, 2),
            decimal number => Format((double)number, 2),
            string text => Format(text),
            IEnumerable<string> values => Format(values.ToArray()),
            _ => value.ToString()
        };
    }
}
