using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities.Directory;

namespace RiskManagement.Application.Implementation.Commands.Toolbar;

/// <summary>
/// Saves the professional standards returned by a danger-unlink dialog, one at a time and in the
/// background, under a busy state. It then invalidates the danger cache, refilters dangers, reloads
/// autocomplete sources and reports success. Errors are logged and shown as a generic message. An
/// empty result ends the method before anything else happens.
/// </summary>
internal class DangersBatchUnlinkCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IRepositoryProvider _repositoryProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => true;

	public DangersBatchUnlinkCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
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
		var profStandards = _uiProvider.DangersBatchUnlink(_repositoryProvider.ProfStandardRepository);
		if (!profStandards.Any())
		{
			return;
		}

		// The busy state is set only once there is work to do, and the finally block always clears
		// it.
		_uiProvider.SetBusy(true);
		try
		{
			await Task.Run(async () =>
			{
				// The saves run one after another. A failure stops the loop, but the standards
				// already saved stay saved.
				foreach (var profStandard in profStandards)
				{
					await _repositoryProvider.ProfStandardRepository.SaveAsync(profStandard);
				}
			});

			// The changes were saved through the professional standard repository, so the danger
			// cache is invalidated here before dangers are refiltered.
			_repositoryProvider.DangerRepository.Invalidate();
			_uiProvider.FilterDangers();
			await _uiProvider.RefreshDirectoryAutocompleteSourcesAsync();
			_uiProvider.Info("Готово");
		}
		catch (Exception e)
		{
			_infrastructureProvider.Logger.LogError(e, "An error while unlinking dangers from profstandards");
			_uiProvider.Error("Произошла непредвиденная ошибка");
		}
		finally
		{
			_uiProvider.SetBusy(false);
		}
	}
}
