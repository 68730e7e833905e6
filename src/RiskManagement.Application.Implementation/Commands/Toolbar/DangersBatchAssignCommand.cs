using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities.Directory;

namespace RiskManagement.Application.Implementation.Commands.Toolbar;

/// <summary>
/// Saves the dangers returned by a batch-assignment dialog one at a time, in the background and
/// under a busy state, then refilters dangers, reloads autocomplete sources and reports success.
/// Errors are logged and shown as a generic message. An empty result from the dialog makes the
/// method return at once, with no busy state.
/// </summary>
internal class DangersBatchAssignCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IRepositoryProvider _repositoryProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => true;

	public DangersBatchAssignCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
	{
		_uiProvider = uiProvider;
		_repositoryProvider = repositoryProvider;
		_infrastructureProvider = infrastructureProvider;
	}

	public void Execute()
	{
		ExecuteAsync().GetAwaiter().GetResult();
	}

	public async Task ExecuteAsync()
	{
		var dangers = _uiProvider.DangersBatchAssign(_repositoryProvider.DangerRepository, _repositoryProvider.ProfStandardRepository);
		// An empty result returns before SetBusy. Otherwise the finally block clears the busy
		// state it sets.
		if (!dangers.Any())
		{
			return;
		}

		try
		{
			// SetBusy is inside try here, so the finally block runs even if SetBusy itself throws.
			_uiProvider.SetBusy(true);
			await Task.Run(async () =>
			{
				// The dangers are saved one after another. If one save throws, the earlier ones
				// stay saved and the rest are skipped.
				foreach (var danger in dangers)
				{
					await _repositoryProvider.DangerRepository.SaveAsync(danger);
				}
			});

			_uiProvider.FilterDangers();
			await _uiProvider.RefreshDirectoryAutocompleteSourcesAsync();
			_uiProvider.Info("Готово");
		}
		catch (Exception e)
		{
			_infrastructureProvider.Logger.LogError(e, "An error while batch profstandard assigning");
			_uiProvider.Error("Произошла непредвиденная ошибка");
		}
		finally
		{
			_uiProvider.SetBusy(false);
		}
	}
}
