/*
 * Lets the user assign dangers to a professional standard by sample through a UI dialog, saves the
 * result, and refreshes the data that depends on it. The order is save, invalidate the danger
 * cache, refilter dangers, reload autocomplete sources, then make the saved standard the global
 * one. No exception handling here, so failures reach the caller.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Toolbar;

internal class AssignDangersBySampleCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IRepositoryProvider _repositoryProvider;
	private readonly IGlobalProfStandardProvider _globalProfStandardProvider;

	public bool Available => true;

	public AssignDangersBySampleCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IGlobalProfStandardProvider globalProfStandardProvider)
	{
		_uiProvider = uiProvider;
		_repositoryProvider = repositoryProvider;
		_globalProfStandardProvider = globalProfStandardProvider;
	}

	public void Execute()
	{
		ExecuteAsync().GetAwaiter().GetResult();
	}

	public async Task ExecuteAsync()
	{
		// The dialog gets the repository and the current global standard code. A null result means
		// nothing is to be saved.
		var profStandard = _uiProvider.AssignDangersBySample(_repositoryProvider.ProfStandardRepository, _globalProfStandardProvider.GlobalProfStandardCode);
		if (profStandard == null)
		{
			return;
		}

		await _repositoryProvider.ProfStandardRepository.SaveAsync(profStandard);
		// Invalidation comes after the save, so the filtering and autocomplete reload that follow
		// read the updated dangers.
		_repositoryProvider.DangerRepository.Invalidate();
		_uiProvider.FilterDangers();
		await _uiProvider.RefreshDirectoryAutocompleteSourcesAsync();
		// The global standard code is updated last, and only after everything before it has
		// succeeded.
		_globalProfStandardProvider.SetGlobalProfStandardCode(profStandard, true);
	}
}
