using System.Collections.Generic;
using RiskManagement.Reporting.Model.Cards.EquipmentIssue;

namespace RiskManagement.Reporting.Interfaces.Model
{
    /// <summary>
    /// Assembled estimation card. All properties are init-only, so a changed card has to be made
    /// with a with-expression. The Overall values are doubles that default to 0, so an unset value
    /// reads the same as a zero result. Collections stay null unless assigned, and record equality
    /// compares them by reference, not by contents.
    /// </summary>
    public record EstimationCard
    {
        /// <summary>
        /// Номер карты оценки.
        /// </summary>
        public string Number { get; init; }

        /// <summary>
        /// Данные об организации.
        /// </summary>
        public Company Company { get; init; }

        /// <summary>
        /// Данные о подразделении.
        /// </summary>
        public Department Department { get; init; }

        /// <summary>
        /// Данные о месте работ.
        /// </summary>
        public Workplace Workplace { get; init; }

        /// <summary>
        /// Выявленные опасности.
        /// </summary>
        public IReadOnlyCollection<Danger> Dangers { get; init; }

        /// <summary>
        /// Показатели опасных факторов.
        /// </summary>
        public IReadOnlyCollection<DangerFactor> DangerFactors { get; init; }

        /// <summary>
        /// Общее значение частоты появления опасности.
        /// </summary>
        public double OverallFrequencyValue { get; init; }

        /// <summary>
        /// Общее значение длительности воздействия опасности.
        /// </summary>
        public double OverallExposureValue { get; init; }

        /// <summary>
        /// Общее значение вероятности последствий реализации опасности.
        /// </summary>
        public double OverallConsequencesValue { get; init; }

        /// <summary>
        /// Общая оценка опасности.
        /// </summary>
        public double OverallDangerEstimate { get; init; }

        /// <summary>
        /// Показатели уровня выдачи СИЗ по профессиям.
        /// </summary>
        public IReadOnlyCollection<IssueRateByProfessionItem> IssueRateByProfessionItems { get; init; }

        /// <summary>
        /// Показатели уровня выдачи СИЗ по опасностям.
        /// </summary>
        public IReadOnlyCollection<IssueRateByDangerItem> IssueRateByDangerItems { get; init; }
    }
}
