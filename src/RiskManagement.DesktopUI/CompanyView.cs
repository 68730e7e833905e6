namespace RiskManagement.DesktopUI;

/// <summary>
/// Панель, показанная в правой части вкладки организаций.
/// </summary>
public enum CompanyView
{
    /// <summary>
    /// None means no entity panel is shown.
    /// </summary>
    None,
    Company,
    Department,
    Workplace,
    Danger
}
