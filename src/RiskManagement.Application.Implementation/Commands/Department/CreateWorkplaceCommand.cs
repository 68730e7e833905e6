/*
 * Adds a workplace with a default name to the selected department, after the user confirms, then
 * shows it and marks the data dirty.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Utils;

namespace RiskManagement.Application.Implementation.Commands.Department;

internal class CreateWorkplaceCommand : ICommand
{
	private readonly IUiProvider _uiProvider;

	public bool Available => _uiProvider.Department != null;

	public CreateWorkplaceCommand(IUiProvider uiProvider)
	{
		_uiProvider = uiProvider;
	}

	public void Execute()
	{
		var department = _uiProvider.Department;
		// The department is used without a null check, so callers are expected to check Available
		// first.
		if (!_uiProvider.Ask($"Добавить новое рабочее место для подразделения \"{department.Name}\"?"))
		{
			return;
		}

		var workplace = new Entities.Company.Workplace
		{
			Name = "Новое рабочее место".ToUniqueName(department.Workplaces.Select(o => o.Name).ToArray())
		};
		department.Workplaces.Add(workplace);
		_uiProvider.ShowWorkplace(workplace);
		_uiProvider.SetDirty();
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
