/*
 * Adds a department with a default name to the selected company, after the user confirms.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Utils;

namespace RiskManagement.Application.Implementation.Commands.Company;

internal class CreateDepartmentCommand : ICommand
{
	private readonly IUiProvider _uiProvider;

	public bool Available => _uiProvider.Company != null;

	public CreateDepartmentCommand(IUiProvider uiProvider)
	{
		_uiProvider = uiProvider;
	}

	public void Execute()
	{
		var company = _uiProvider.Company;
		// Execute re-checks the selection itself, so calling it while Available is false does
		// nothing.
		if (company == null)
		{
			return;
		}

		if (!_uiProvider.Ask($"Добавить новое подразделение для организации \"{company.ShortName}\"?"))
		{
			return;
		}

		// ToUniqueName adjusts the default name against the names of the company's current
		// departments.
		var department = new Entities.Company.Department
		{
			Name = "Новое подразделение".ToUniqueName(
				company.Departments.Select(o => o.Name).ToArray()
			)
		};
		company.Departments.Add(department);
		_uiProvider.ShowDepartment(department);
		// The company is marked dirty but not saved here.
		_uiProvider.SetDirty();
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
