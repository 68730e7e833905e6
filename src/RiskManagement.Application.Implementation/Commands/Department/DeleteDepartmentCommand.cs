/*
 * Deletes the selected department from storage after a confirmation warning that this cannot be
 * undone, then rebuilds the UI tree. Failures are logged with the department Id and reported to
 * the user as a generic error.
 */
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Department;

internal class DeleteDepartmentCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IRepositoryProvider _repositoryProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => _uiProvider.Department != null;

	public DeleteDepartmentCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
	{
		_uiProvider = uiProvider;
		_repositoryProvider = repositoryProvider;
		_infrastructureProvider = infrastructureProvider;
	}

	public void Execute()
	{
		// The synchronous entry point blocks on the async version, so both paths behave the same.
		ExecuteAsync().GetAwaiter().GetResult();
	}

	public async Task ExecuteAsync()
	{
		if (!_uiProvider.Ask("Данные о подразделении будут удалены без возможности восстановления. Продолжить?"))
		{
			return;
		}

		// The department is read only after the user confirms.
		var department = _uiProvider.Department;

		try
		{
			await _repositoryProvider.DepartmentRepository.DeleteAsync(department);
			// The tree is rebuilt only after a successful delete. If the delete throws, the tree
			// is left as it was.
			_uiProvider.BuildTreeRestoringSelection();
		}
		catch (Exception e)
		{
			_infrastructureProvider.Logger.LogError(e, $"An error occured while deleting department {department.Id}");
			_uiProvider.Error("Произошла непредвиденная ошибка");
		}
	}
}
