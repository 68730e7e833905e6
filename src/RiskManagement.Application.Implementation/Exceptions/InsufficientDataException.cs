namespace RiskManagement.Application.Implementation.Exceptions
{
    /// <summary>
    /// Нефатальное для генерации отчета отсутствие данных: требуется ручной ввод, программное восстановление данных.
    /// </summary>
    public class InsufficientDataException : Exception
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public InsufficientDataException() { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="message">
        /// Сообщение.
        /// </param>
        public InsufficientDataException(string message) : base(message) { }
    }
}
