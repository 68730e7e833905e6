using System.Collections.Generic;

namespace RiskManagement.Reporting.Interfaces.Model
{
    /// <summary>
    /// Commission details for a company. Under record equality, Members is compared by reference,
    /// so equal people in separate collections make unequal commissions. Chairman is held apart
    /// from Members, and nothing here stops one Employee from appearing in both.
    /// </summary>
    public record Commission()
    {
        /// <summary>
        /// Председатель комиссии.
        /// </summary>
        public Employee Chairman { get; init; }
        
        /// <summary>
        /// Члены комиссии.
        /// </summary>
        public IReadOnlyCollection<Employee> Members { get; init; }
    }
    
    /// <summary>
    /// The empty parameter list adds no positional members. Every property is set by an initializer
    /// and stays null if omitted.
    /// </summary>
    public record Company()
    {
        /// <summary>
        /// Наименование.
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// ИНН.
        /// </summary>
        public string Inn { get; init; }

        /// <summary>
        /// ОКПО.
        /// </summary>
        public string Okpo { get; init; }

        /// <summary>
        /// ОКОГУ.
        /// </summary>
        public string Okogu { get; init; }

        /// <summary>
        /// ОКВЭД2.
        /// </summary>
        public string Okved { get; init; }

        /// <summary>
        /// ОКАТО.
        /// </summary>
        public string Okato { get; init; }

        /// <summary>
        /// Юридический адрес.
        /// </summary>
        public string Address { get; init; }

        /// <summary>
        /// Фактический адрес.
        /// </summary>
        public string PhysicalAddress { get; init; }

        /// <summary>
        /// Ф.И.О. руководителя.
        /// </summary>
        public string ChiefName { get; init; }

        /// <summary>
        /// Должность руководителя.
        /// </summary>
        public string ChiefPosition { get; init; }

        /// <summary>
        /// Электронная почта.
        /// </summary>
        public string Email { get; init; }
        
        /// <summary>
        /// Данные о комиссии предприятия.
        /// </summary>
        public Commission Commission { get; init; }
    }
}
