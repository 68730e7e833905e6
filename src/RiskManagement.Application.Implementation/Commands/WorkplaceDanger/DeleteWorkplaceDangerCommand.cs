/*
 * Removes the selected danger from the selected workplace after the user confirms, saves the whole
 * company, and rebuilds the UI tree keeping the selection. A missing company, workplace or danger
 * is handled like any failure: it is logged with the workplace Id when there is one and shown as a
 * generic error. The async entry point just runs the blocking Execute.
 */
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.WorkplaceDanger;

internal class DeleteWorkplaceDangerCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IRepositoryProvider _repositoryProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;

	public bool Available => _uiProvider.Company != null && _uiProvider.Workplace != null && _uiProvider.WorkplaceDanger != null;

	public DeleteWorkplaceDangerCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
	{
		_uiProvider = uiProvider;
		_repositoryProvider = repositoryProvider;
		_infrastructureProvider = infrastructureProvider;
	}

	public void Execute()
	{
		if (!_uiProvider.Ask("Данные об опасности рабочего места будут удалены без возможности восстановления. Продолжить?"))
		{
			return;
		}

		// The workplace is read outside try so that the catch block can log its Id. The
		// null-conditional operator there handles a missing workplace.
		var workplace = _uiProvider.Workplace;

		try
		{
			var workplaceDanger = _uiProvider.WorkplaceDanger;
			var company = _uiProvider.Company;
			// Throwing here sends a missing selection to the same log-and-report path as a failed
			// save.
			if (workplaceDanger == null || company == null || workplace == null)
			{
				throw new Exception();
			}

			// The danger is removed from the in-memory workplace first, and the change is saved by
			// saving the whole company. If the save fails, the danger has still been removed from
			// memory.
			workplace.Dangers.Remove(workplaceDanger);
			// The save is awaited by blocking, because Execute is synchronous.
			_repositoryProvider.CompanyRepository.SaveAsync(company).GetAwaiter().GetResult();

			_uiProvider.BuildTreeRestoringSelection();
		}
		catch (Exception e)
		{
			_infrastructureProvider.Logger.LogError(e, $"An error occured while deleting workplace danger from workplace {workplace?.Id}");
			_uiProvider.Error("Произошла непредвиденная ошибка");
		}
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
