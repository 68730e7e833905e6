/*
 * Pastes the department that Peek returns from the copy buffer into the current company, after the
 * user confirms. The pasted department is a mapped copy with its own Id and its workplaces' Ids
 * reset to 0, and its name is derived against the company's existing department names. The copy is
 * then shown and the company is marked changed.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Utils;

namespace RiskManagement.Application.Implementation.Commands.Company;

internal class PasteDepartmentCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => (_uiProvider.Company != null)
		&& _uiProvider.CopyPasteBuffer.Peek<Entities.Company.Department>() != null;

	public PasteDepartmentCommand(IUiProvider uiProvider, IInfrastructureProvider infrastructureProvider)
	{
		_uiProvider = uiProvider;
		_infrastructureProvider = infrastructureProvider;
	}

	public void Execute()
	{
		if (!Available)
		{
			return;
		}

		var company = _uiProvider.Company;
		var department = _uiProvider.CopyPasteBuffer.Peek<Entities.Company.Department>();
		if (!_uiProvider.Ask($"Создать копию подразделения \"{department.Name}\" в организации \"{company.ShortName}\"?"))
		{
			return;
		}

		var newDepartment = _infrastructureProvider.Mapper.Map<Entities.Company.Department>(department);
		newDepartment.Id = 0;
		foreach (var workplace in newDepartment.Workplaces)
		{
			workplace.Id = 0;
		}

		// The names are collected before the copy is added, so ToUniqueName compares only against
		// departments that already exist.
		newDepartment.Name = department.Name.ToUniqueName(company.Departments.Select(o => o.Name).ToArray());
		company.Departments.Add(newDepartment);
		_uiProvider.ShowDepartment(newDepartment);
		_uiProvider.SetDirty();
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
