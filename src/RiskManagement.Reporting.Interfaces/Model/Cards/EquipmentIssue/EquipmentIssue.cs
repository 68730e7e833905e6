namespace RiskManagement.Reporting.Model.Cards.EquipmentIssue
{
    /// <summary>
    /// Данные об уровне выдачи СИЗ по наименованию опасности.
    /// </summary>
    public record IssueRateByDangerItem
    {
        /// <summary>
        /// Порядковый номер.
        /// </summary>
        public string Number { get; init; }
        
        /// <summary>
        /// Наименование опасности.
        /// </summary>
        public string DangerName { get; init; }

        /// <summary>
        /// Наименование типа СИЗ.
        /// </summary>
        public string EquipmentType { get; init; }

        /// <summary>
        /// Наименование СИЗ.
        /// </summary>
        public string EquipmentName { get; init; }

        /// <summary>
        /// Норма выдачи (ед. изм./мес.).
        /// </summary>
        public string Rate { get; init; }
        
        /// <summary>
        /// Наименование дополнительного СИЗ.
        /// </summary>
        public string AuxEquipmentName { get; init; }
        
        /// <summary>
        /// Норма выдачи дополнительного СИЗ.
        /// </summary>
        public string AuxRate { get; init; }
    }

    /// <summary>
    /// Данные об уровне выдачи СИЗ по профессии/должности.
    /// </summary>
    public record IssueRateByProfessionItem
    {
        /// <summary>
        /// Порядковый номер.
        /// </summary>
        public string Number { get; init; }

        /// <summary>
        /// Наименование типа СИЗ.
        /// </summary>
        public string EquipmentType { get; init; }

        /// <summary>
        /// Наименование СИЗ.
        /// </summary>
        public string EquipmentName { get; init; }

        /// <summary>
        /// Норма выдачи (ед. изм./мес.).
        /// </summary>
        public string Rate { get; init; }
    }
}
