/*
 * Puts the currently selected workplace onto the shared copy-paste buffer, where paste commands
 * can later pick it up.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Workplace;

internal class CopyWorkplaceCommand : ICommand
{
    private readonly IUiProvider _uiProvider;

    /// <summary>
    /// Copying is offered only while a workplace is selected.
    /// </summary>
    public bool Available => _uiProvider.Workplace != null;

    public CopyWorkplaceCommand(IUiProvider uiProvider)
    {
        _uiProvider = uiProvider;
    }

    public void Execute()
    {
        _uiProvider.CopyPasteBuffer.Push(_uiProvider.Workplace);
    }

    public Task ExecuteAsync()
    {
        Execute();
        return Task.CompletedTask;
    }
}
