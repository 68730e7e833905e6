/*
 * Builds the four workplace commands once and exposes them as properties. They all share the same
 * UI provider, so the copy command and both paste commands work on one selected workplace and one
 * copy-paste buffer.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Workplace;

public class WorkplaceCommandGroup
{
    public ICommand CopyWorkplaceCommand { get; }
    public ICommand PasteWorkplaceDangerCommand { get; }
    public ICommand PasteBatchWorkplaceDangerCommand { get; }
    public ICommand DeleteWorkplaceCommand { get; }

    public WorkplaceCommandGroup(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
    {
        CopyWorkplaceCommand = new CopyWorkplaceCommand(uiProvider);
        PasteWorkplaceDangerCommand = new PasteWorkplaceDangerCommand(uiProvider, infrastructureProvider);
        PasteBatchWorkplaceDangerCommand = new PasteBatchWorkplaceDangerCommand(uiProvider, infrastructureProvider);
        // Only deletion needs the repository provider.
        DeleteWorkplaceCommand = new DeleteWorkplaceCommand(uiProvider, repositoryProvider, infrastructureProvider);
    }
}
