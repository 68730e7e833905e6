/*
 * Pastes several buffered workplaces into the selected department at once. The user chooses which
 * ones, and each chosen item becomes a mapped copy with a reset Id and a name adjusted to avoid
 * clashes. An empty choice changes nothing. Otherwise the copies are appended, the first one is
 * shown, and the data is marked dirty.
 */
using AutoMapper;
using RiskManagement.Application.Interfaces;
using RiskManagement.Utils;

namespace RiskManagement.Application.Implementation.Commands.Department;

internal class PasteBatchWorkplaceCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => (_uiProvider.Department != null)
		&& _uiProvider.CopyPasteBuffer.Select<Entities.Company.Workplace>().Any();

	public PasteBatchWorkplaceCommand(IUiProvider uiProvider, IInfrastructureProvider infrastructureProvider)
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

		// Items are sorted by name, so clashing names are adjusted in alphabetical order.
		var items = _uiProvider.CopyPasteBuffer.Select<Entities.Company.Workplace>().OrderBy(o => o.Name).ToArray();
		var department = _uiProvider.Department;
		// This is a mutable list, not an array, because each new name is added to it as it is
		// made. If two buffered workplaces are both named X, the second is checked against the
		// first copy's name as well.
		var existingNames = department.Workplaces.Select(o => o.Name).ToList();
		var newItems = _uiProvider.SelectBufferedItems(items, (o) =>
		{
			var workplace = _infrastructureProvider.Mapper.Map<Entities.Company.Workplace>(o);
			// The copy must not keep its source's Id.
			workplace.Id = 0;
			workplace.Name = workplace.Name.ToUniqueName(existingNames);
			existingNames.Add(workplace.Name);
			return workplace;
		});

		// An empty result leaves the department unchanged and not dirty.
		if (!newItems.Any())
		{
			return;
		}

		department.Workplaces.AddRange(newItems);
		_uiProvider.ShowWorkplace(newItems.First());
		_uiProvider.SetDirty();
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
