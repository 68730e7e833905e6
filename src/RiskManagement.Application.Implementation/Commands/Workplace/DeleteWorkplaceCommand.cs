/*
 * Permanently deletes the selected workplace through the workplace repository once the user
 * confirms, then rebuilds the UI tree. Any failure is logged with the workplace Id and reported to
 * the user instead of propagating.
 */
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Workplace;

internal class DeleteWorkplaceCommand : ICommand
{
    private readonly IUiProvider _uiProvider;
    private readonly IRepositoryProvider _repositoryProvider;
    private readonly IInfrastructureProvider _infrastructureProvider;

    public bool Available => _uiProvider.Workplace != null;

    public DeleteWorkplaceCommand(IUiProvider uiProvider, IRepositoryProvider repositoryProvider, IInfrastructureProvider infrastructureProvider)
    {
        _uiProvider = uiProvider;
        _repositoryProvider = repositoryProvider;
        _infrastructureProvider = infrastructureProvider;
    }

    public void Execute()
    {
        // Blocks on the asynchronous path, so both entry points share one confirmation and
        // error-handling flow.
        ExecuteAsync().GetAwaiter().GetResult();
    }

    public async Task ExecuteAsync()
    {
        // Declining the confirmation returns before the repository is touched.
        if (!_uiProvider.Ask("Данные о рабочем месте будут удалены без возможности восстановления. Продолжить?"))
        {
            return;
        }
        var workplace = _uiProvider.Workplace;
        try
        {
            await _repositoryProvider.WorkplaceRepository.DeleteAsync(workplace);
            // This runs only after a successful delete, so a failed delete leaves the tree as it
            // was.
            _uiProvider.BuildTreeRestoringSelection();
        }
        catch (Exception exception)
        {
            _infrastructureProvider.Logger.LogError(exception, $"An error occured while deleting workplace {workplace.Id}");
            _uiProvider.Error("Произошла непредвиденная ошибка");
        }
    }
}
