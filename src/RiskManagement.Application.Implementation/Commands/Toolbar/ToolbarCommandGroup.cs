/*
 * Creates, once, the four toolbar commands that work on professional standards and dangers. Each
 * command receives a subset of the shared providers. All four report Available as true, so none
 * depends on what is selected in the tree.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Toolbar;

public class ToolbarCommandGroup
{
	public ICommand AssignDangersBySampleCommand { get; }
	public ICommand DangersBatchAssignCommand { get; }
	public ICommand CreateProfStandardBySampleCommand { get; }
	public ICommand DangersBatchUnlinkCommand { get; }

	public ToolbarCommandGroup(
		IUiProvider uiProvider,
		IRepositoryProvider repositoryProvider,
		IGlobalProfStandardProvider globalProfStandardProvider,
		IInfrastructureProvider infrastructureProvider
	)
	{
		// Only this command gets the global professional standard provider, because it reads the
		// current global code and updates it after saving.
		AssignDangersBySampleCommand = new AssignDangersBySampleCommand(uiProvider, repositoryProvider, globalProfStandardProvider);
		DangersBatchAssignCommand = new DangersBatchAssignCommand(uiProvider, repositoryProvider, infrastructureProvider);
		CreateProfStandardBySampleCommand = new CreateProfStandardBySampleCommand(uiProvider, repositoryProvider, infrastructureProvider);
		DangersBatchUnlinkCommand = new DangersBatchUnlinkCommand(uiProvider, repositoryProvider, infrastructureProvider);
	}
}
