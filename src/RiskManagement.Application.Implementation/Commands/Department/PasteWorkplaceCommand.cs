using AutoMapper;
using RiskManagement.Application.Interfaces;
using RiskManagement.Utils;

namespace RiskManagement.Application.Implementation.Commands.Department;

/// <summary>
/// Pastes the workplace found in the copy-paste buffer into the selected department, after the user
/// confirms. It creates a mapped copy with Id reset to 0 and a name adjusted against the
/// department's existing workplace names, then shows the copy and marks the data dirty.
/// </summary>
internal class PasteWorkplaceCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => (_uiProvider.Department != null)
		&& _uiProvider.CopyPasteBuffer.HasItem<Entities.Company.Workplace>();

	public PasteWorkplaceCommand(IUiProvider uiProvider, IInfrastructureProvider infrastructureProvider)
	{
		_uiProvider = uiProvider;
		_infrastructureProvider = infrastructureProvider;
	}

	public void Execute()
	{
		// Execute re-checks Available, so it does nothing without a department or a buffered
		// workplace.
		if (!Available)
		{
			return;
		}

		var department = _uiProvider.Department;
		var workplace = _uiProvider.CopyPasteBuffer.Peek<Entities.Company.Workplace>();
		if (!_uiProvider.Ask($"Создать копию рабочего места \"{workplace.Name}\" в подразделении \"{department.Name}\"?"))
		{
			return;
		}

		// The mapper produces a separate Workplace object, so the buffered source stays as it was
		// while the copy's Id and Name are changed.
		var newWorkplace = _infrastructureProvider.Mapper.Map<Entities.Company.Workplace>(workplace);
		newWorkplace.Id = 0;
		// The name is built from the source workplace's name and checked against the target
		// department's names, so pasting into the source's own department gives a different name.
		newWorkplace.Name = workplace.Name.ToUniqueName(department.Workplaces.Select(o => o.Name).ToArray());
		department.Workplaces.Add(newWorkplace);
		_uiProvider.ShowWorkplace(newWorkplace);
		_uiProvider.SetDirty();
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
