/*
 * Gathers the distinct non-blank responsible or periodicity values from every measure across all
 * of a company's departments, workplaces and dangers, for use as input suggestions.
 */
using RiskManagement.Entities.Company;

namespace RiskManagement.DesktopUI.Extensions;

public static class CompanyExtension
{
    /// <summary>
    /// Различные непустые значения поля мероприятий организации
    /// (<see cref="Constants.Measures.Periodicities"/> — периодичность, <see cref="Constants.Measures.Responsibles"/> — ответственные).
    /// </summary>
    public static IReadOnlyCollection<string> GetPeriodicities(this Company company, string key)
    {
        var measures = company.Departments
            .SelectMany(o => o.Workplaces)
            .SelectMany(o => o.Dangers)
            .SelectMany(o => o.Measures);

        // Any key other than Responsibles yields periodicity values.
        var values = key == Constants.Measures.Responsibles
            ? measures.Select(o => o.Responsible)
            : measures.Select(o => o.Periodicity);

        // Blank values are dropped, exact duplicates are removed and the rest are sorted with the
        // default string comparer.
        return values.Where(o => !string.IsNullOrWhiteSpace(o)).Distinct().OrderBy(o => o).ToArray();
    }
}
