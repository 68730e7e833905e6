/*
 * Pastes several buffered departments into the current company. The user chooses from the buffered
 * departments sorted by name. Each chosen one is mapped to a new department, its own Id and its
 * workplaces' Ids are reset to 0, and its name is derived against the company's names plus the
 * names pasted earlier in the same batch.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Utils;

namespace RiskManagement.Application.Implementation.Commands.Company;

internal class PasteBatchDepartmentCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => (_uiProvider.Company != null)
		&& _uiProvider.CopyPasteBuffer.Select<Entities.Company.Department>().Any();

	public PasteBatchDepartmentCommand(IUiProvider uiProvider, IInfrastructureProvider infrastructureProvider)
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

		var items = _uiProvider.CopyPasteBuffer.Select<Entities.Company.Department>().OrderBy(o => o.Name).ToArray();
		var company = _uiProvider.Company;
		var existingNames = company.Departments.Select(o => o.Name).ToList();
		var newItems = _uiProvider.SelectBufferedItems(items, (o) =>
		{
			var department = _infrastructureProvider.Mapper.Map<Entities.Company.Department>(o);
			// Id 0 is the unsaved marker that the other commands and PreReportValidationService
			// check for.
			department.Id = 0;
			foreach (var workplace in department.Workplaces)
			{
				workplace.Id = 0;
			}

			department.Name = department.Name.ToUniqueName(existingNames);
			// Recording each new name means that two copies pasted in one batch have their names
			// derived against each other as well.
			existingNames.Add(department.Name);
			return department;
		});

		// An empty selection leaves the company untouched and not marked changed.
		if (!newItems.Any())
		{
			return;
		}

		company.Departments.AddRange(newItems);
		_uiProvider.ShowDepartment(newItems.First());
		_uiProvider.SetDirty();
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
