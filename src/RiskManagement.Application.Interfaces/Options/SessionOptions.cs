namespace RiskManagement.Application.Interfaces.Options;

/// <summary> Настройки сеанса, сохраняемые между запусками. </summary>
public class SessionOptions
{
    public DateTime? ReportDate { get; set; }

    /// <summary>
    /// null! only silences the nullable warning; the value must be set before it is read.
    /// </summary>
    public string ReportProviderGuid { get; set; } = null!;
}
