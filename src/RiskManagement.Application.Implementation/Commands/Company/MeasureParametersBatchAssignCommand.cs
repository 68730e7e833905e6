/*
 * Lets the user set periodicity and responsible person once for each distinct measure in the
 * current company. The values are then written to every occurrence of that measure under all
 * departments, workplaces and dangers. The dialog gets mapped copies of the measures together with
 * an apply callback, and that callback updates the company's own wrappers and saves the whole
 * company.
 */
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities.Company.Wrappers;

namespace RiskManagement.Application.Implementation.Commands.Company;

internal class MeasureParametersBatchAssignCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;
	private readonly IRepositoryProvider _repositoryProvider;

	/// <summary>
	/// Available walks the full department, workplace, danger and measure tree on each check.
	/// </summary>
	public bool Available => _uiProvider.Company != null && GetMeasures(_uiProvider.Company).Any();

	public MeasureParametersBatchAssignCommand(IUiProvider uiProvider, IInfrastructureProvider infrastructureProvider, IRepositoryProvider repositoryProvider)
	{
		_uiProvider = uiProvider;
		_infrastructureProvider = infrastructureProvider;
		_repositoryProvider = repositoryProvider;
	}

	public void Execute()
	{
		ExecuteAsync().GetAwaiter().GetResult();
	}

	public Task ExecuteAsync()
	{
		var company = _uiProvider.Company;
		if (company == null)
		{
			return Task.CompletedTask;
		}

		// Grouping by Id shows a measure used under several dangers only once. The first
		// occurrence is mapped to a MeasureWrapper for the dialog, so the company's wrappers are
		// not the objects being edited. The list is sorted by Value.
		var uniqueMeasures = GetMeasures(company)
			.GroupBy(o => o.Id)
			.Select(o => _infrastructureProvider.Mapper.Map<MeasureWrapper>(o.First()))
			.OrderBy(o => o.Value)
			.ToArray();
		// A company with no measures opens no dialog.
		if (!uniqueMeasures.Any())
		{
			return Task.CompletedTask;
		}

		var applied = _uiProvider.MeasureParametersBatchAssign(uniqueMeasures, async measures =>
		{
			foreach (var measure in measures)
			{
				// For example, if measure Id 5 appears under two dangers, both of those wrappers
				// receive the edited periodicity and responsible value.
				foreach (var wrapper in GetMeasures(company).Where(o => o.Id == measure.Id))
				{
					wrapper.Periodicity = measure.Periodicity;
					wrapper.Responsible = measure.Responsible;
				}
			}

			// Busy is set only around the save. If saving fails, the values already written into
			// the wrappers stay in memory.
			_uiProvider.SetBusy(true);
			try
			{
				await _repositoryProvider.CompanyRepository.SaveAsync(company);
			}
			catch (Exception e)
			{
				_infrastructureProvider.Logger.LogError(e, $"An error occured while assigning measure parameters in company {company.Id}");
				_uiProvider.Error("Произошла непредвиденная ошибка");
			}
			finally
			{
				_uiProvider.SetBusy(false);
			}
		});

		// A null or empty result means nothing was applied, and the tree is rebuilt only
		// otherwise.
		if (applied != null && applied.Any())
		{
			_uiProvider.BuildTreeRestoringSelection();
		}

		return Task.CompletedTask;
	}

	/// <summary>
	/// Flattens departments, workplaces, dangers and measures lazily, so each call re-walks the
	/// current tree.
	/// </summary>
	private static IEnumerable<MeasureWrapper> GetMeasures(Entities.Company.Company company)
	{
		return company.Departments
			.SelectMany(o => o.Workplaces
				.SelectMany(p => p.Dangers
					.SelectMany(q => q.Measures)));
	}
}
