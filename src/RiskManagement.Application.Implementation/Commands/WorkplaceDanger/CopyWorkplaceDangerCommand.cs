/*
 * Pushes the selected workplace danger onto the shared copy-paste buffer, which the workplace
 * paste commands read from.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.WorkplaceDanger;

internal class CopyWorkplaceDangerCommand : ICommand
{
    private readonly IUiProvider _uiProvider;

    /// <summary>
    /// Copying is offered only while a workplace danger is selected.
    /// </summary>
    public bool Available => _uiProvider.WorkplaceDanger != null;

    public CopyWorkplaceDangerCommand(IUiProvider uiProvider)
    {
        _uiProvider = uiProvider;
    }

    public void Execute()
    {
        _uiProvider.CopyPasteBuffer.Push(_uiProvider.WorkplaceDanger);
    }

    public Task ExecuteAsync()
    {
        Execute();
        return Task.CompletedTask;
    }
}
