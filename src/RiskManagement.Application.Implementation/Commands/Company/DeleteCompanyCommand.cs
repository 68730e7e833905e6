/*
 * Permanently deletes the current saved company after the user confirms. If the deletion succeeds,
 * the UI drops the company, rebuilds the tree and moves to its first node.
 */
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Company;

internal class DeleteCompanyCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IRepositoryProvider _repositoryProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => _uiProvider.Company != null && _uiProvider.Company.Id != 0;

	public DeleteCompanyCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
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
		// This rechecks Available, so a missing or unsaved company (Id 0) never reaches the
		// repository.
		if (!Available)
		{
			return;
		}

		if (!_uiProvider.Ask("Данные об организации будут удалены без возможности восстановления. Продолжить?"))
		{
			return;
		}

		var company = _uiProvider.Company;

		try
		{
			await _repositoryProvider.CompanyRepository.DeleteAsync(company);
			// The UI is reset only after DeleteAsync succeeds. On failure the company stays
			// selected, the error is logged and a generic message is shown.
			_uiProvider.ResetCompany();
			_uiProvider.BuildTreeRestoringSelection();
			_uiProvider.SwitchToFirstTreeNode();
		}
		catch (Exception e)
		{
			_infrastructureProvider.Logger.LogError(e, $"An error occured while deleting company {company.Id}");
			_uiProvider.Error("Произошла непредвиденная ошибка");
		}
	}
}
