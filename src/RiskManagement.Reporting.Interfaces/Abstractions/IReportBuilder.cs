using RiskManagement.Entities.Company;

namespace RiskManagement.Reporting.Interfaces.Abstractions;

/// <summary>
/// Returns the paths of the created files. One build may yield several files.
/// </summary>
public interface IReportBuilder
{
    /// <summary>
    /// Формирует отчёт и возвращает пути к созданным файлам.
    /// </summary>
    Task<IReadOnlyCollection<string>> BuildAsync(Company company, IReadOnlyDictionary<string, object> externalData);
}
