/*
 * Creates, once, the five commands that act on the selected department. The same UI, repository
 * and infrastructure providers are shared among them, so they read one common selection and
 * copy-paste buffer. The copy and paste commands here pass data through that buffer.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Department;

public class DepartmentCommandGroup
{
	public ICommand CopyDepartmentCommand { get; }
	public ICommand CreateWorkplaceCommand { get; }
	public ICommand PasteWorkplaceCommand { get; }
	public ICommand PasteBatchWorkplaceCommand { get; }
	public ICommand DeleteDepartmentCommand { get; }

	public DepartmentCommandGroup(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
	{
		CopyDepartmentCommand = new CopyDepartmentCommand(uiProvider);
		CreateWorkplaceCommand = new CreateWorkplaceCommand(uiProvider);
		// Both paste commands need the infrastructure provider for its mapper, which makes copies
		// of the buffered workplaces.
		PasteWorkplaceCommand = new PasteWorkplaceCommand(uiProvider, infrastructureProvider);
		PasteBatchWorkplaceCommand = new PasteBatchWorkplaceCommand(uiProvider, infrastructureProvider);
		DeleteDepartmentCommand = new DeleteDepartmentCommand(uiProvider, repositoryProvider, infrastructureProvider);
	}
}
