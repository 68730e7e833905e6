/*
 * Collects every reason the company cannot be reported on instead of stopping at the first. An
 * unsaved company (Id 0) and a missing risk estimate each add one message, and an empty list means
 * reports may be built.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities.Company;

namespace RiskManagement.Application.Implementation.Services;

/// <summary> Проверяет, что по организации можно формировать отчеты. </summary>
internal class PreReportValidationService : IPreReportValidationService
{
    public IReadOnlyCollection<string> Validate(Company company)
    {
        var errors = new List<string>();

        if (company.Id == 0)
        {
            errors.Add("Данные об организации не сохранены. Сохраните организацию перед формированием отчетов.");
        }

        if (company.RiskEstimate is null)
        {
            errors.Add("Для организации не выполнена оценка опасностей. Выполните оценку перед формированием отчетов.");
        }

        return errors;
    }
}
