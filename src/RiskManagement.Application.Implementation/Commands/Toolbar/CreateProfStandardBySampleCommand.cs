using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Toolbar;

/// <summary>
/// Creates a professional standard from a sample chosen in a UI dialog and saves it while the UI
/// shows a busy state. It then invalidates the danger cache, refilters dangers, reloads
/// autocomplete sources and reports success. Any failure is logged and shown as a generic error.
/// The finally block always clears the busy state, whether the steps succeed or fail.
/// </summary>
internal class CreateProfStandardBySampleCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IRepositoryProvider _repositoryProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => true;

	public CreateProfStandardBySampleCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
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
		var profStandard = _uiProvider.CreateProfStandardBySample(_repositoryProvider.ProfStandardRepository);
		// A null result means the dialog produced nothing, and the method returns before entering
		// the busy state.
		if (profStandard == null)
		{
			return;
		}

		// The busy state is set outside try, and the finally block clears it on every path after
		// this line.
		_uiProvider.SetBusy(true);
		try
		{
			// Task.Run moves the save onto the thread pool, and the UI steps below run after it
			// finishes.
			await Task.Run(async () =>
			{
				await _repositoryProvider.ProfStandardRepository.SaveAsync(profStandard);
			});

			// The cache is invalidated only after the save succeeds. A failed save skips every
			// refresh step.
			_repositoryProvider.DangerRepository.Invalidate();
			_uiProvider.FilterDangers();
			await _uiProvider.RefreshDirectoryAutocompleteSourcesAsync();
			_uiProvider.Info("Готово");
		}
		catch (Exception e)
		{
			_infrastructureProvider.Logger.LogError(e, "An error while crating profstandard by sample");
			_uiProvider.Error("Произошла непредвиденная ошибка");
		}
		finally
		{
			_uiProvider.SetBusy(false);
		}
	}
}
