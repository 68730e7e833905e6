/*
 * For one workplace, returns protective equipment issue rates asynchronously, looked up either by
 * profession or by danger.
 */
using RiskManagement.Entities.Company;
using RiskManagement.Entities.EquipmentIssue;

namespace RiskManagement.Application.Interfaces;

/// <summary> Нормы выдачи СИЗ для рабочего места. </summary>
public interface IEquipmentIssueRateProvider
{
    Task<IReadOnlyCollection<EquipmentIssueRateByProfession>> ProvideByProfessionAsync(Workplace workplace);

    Task<IReadOnlyCollection<EquipmentIssueRateByDanger>> ProvideByDangerAsync(Workplace workplace);
}
