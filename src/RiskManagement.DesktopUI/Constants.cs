namespace RiskManagement.DesktopUI;

/// <summary>
/// Постоянные значения интерфейса.
/// </summary>
internal static class Constants
{
    /// <summary> Ключи полей мероприятий, значения которых собираются по организации. </summary>
    internal static class Measures
    {
        /// <summary>
        /// nameof makes each key equal to its constant's name, for example "Periodicities", so
        /// renaming a constant changes the key.
        /// </summary>
        public const string Periodicities = nameof(Periodicities);
        public const string Responsibles = nameof(Responsibles);
    }
}
