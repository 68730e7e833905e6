using RiskManagement.Entities.Company;

namespace RiskManagement.Application.Interfaces;

/// <summary> Проверка организации перед формированием отчетов. </summary>
public interface IPreReportValidationService
{
    /// <summary> Возвращает причины, по которым отчеты не могут быть сформированы (пусто, если можно). </summary>
    IReadOnlyCollection<string> Validate(Company company);
}
