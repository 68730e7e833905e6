/*
 * Creates the two commands that act on the danger selected for a workplace, giving them shared
 * providers. The copy command needs only the UI provider.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.WorkplaceDanger;

public class WorkplaceDangerCommandGroup
{
	public ICommand CopyWorkplaceDangerCommand { get; }
	public ICommand DeleteWorkplaceDangerCommand { get; }

	public WorkplaceDangerCommandGroup(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
	{
		CopyWorkplaceDangerCommand = new CopyWorkplaceDangerCommand(uiProvider);
		DeleteWorkplaceDangerCommand = new DeleteWorkplaceDangerCommand(uiProvider, repositoryProvider, infrastructureProvider);
	}
}
