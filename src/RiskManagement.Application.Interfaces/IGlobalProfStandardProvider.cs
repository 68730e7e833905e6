using RiskManagement.Entities.Directory;

namespace RiskManagement.Application.Interfaces;

/// <summary> Проф.стандарт, выбранный глобально без выбора компании или рабочего места. </summary>
public interface IGlobalProfStandardProvider
{
    ProfStandardCode? GlobalProfStandardCode { get; }

    /// <summary>
    /// With no arguments this passes a null code and enabled true.
    /// </summary>
    void SetGlobalProfStandardCode(ProfStandardCode? profStandardCode = null, bool? enabled = true);
}
