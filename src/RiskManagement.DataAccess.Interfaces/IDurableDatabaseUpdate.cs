namespace RiskManagement.DataAccess.Interfaces;

/// <summary>
/// Отмечает миграцию, выполнение которой занимает заметное время.
/// </summary>
public interface IDurableDatabaseUpdate
{
}
