namespace RiskManagement.Application.Implementation.Exceptions
{
    /// <summary>
    /// Фатальное для генерации отчета отсутствие данных: аварийное закрытие программы.
    /// </summary>
    public class FatalInsufficientDataException : Exception
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public FatalInsufficientDataException() { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="message">
        /// Сообщение.
        /// </param>
        public FatalInsufficientDataException(string message) : base(message) { }
    }
}
