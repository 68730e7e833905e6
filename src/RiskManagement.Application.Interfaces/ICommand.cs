namespace RiskManagement.Application.Interfaces;

/// <summary> Команда пользовательского интерфейса. </summary>
public interface ICommand
{
    /// <summary> Доступна ли команда в текущем состоянии. </summary>
    bool Available { get; }

    /// <summary>
    /// Synchronous counterpart of ExecuteAsync; both run the same command.
    /// </summary>
    void Execute();

    Task ExecuteAsync();
}
