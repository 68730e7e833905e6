/*
 * Turns strings, string lists, numbers and arbitrary objects into report text.
 */
namespace RiskManagement.Reporting.Interfaces;

public interface IOutputValueFormatter
{
    string Format(string value);

    string Format(IReadOnlyCollection<string> values);

    string Format(double value, int digits);

    string Format(object value);
}
