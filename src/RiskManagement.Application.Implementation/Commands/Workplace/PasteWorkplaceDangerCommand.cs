/*
 * Pastes the danger peeked from the copy-paste buffer into the selected workplace after the user
 * confirms. It adds the mapped result rather than the buffered object, shows it and marks the data
 * as changed.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities.Company.Wrappers;

namespace RiskManagement.Application.Implementation.Commands.Workplace;

internal class PasteWorkplaceDangerCommand : ICommand
{
    private readonly IUiProvider _uiProvider;

    private readonly IInfrastructureProvider _infrastructureProvider;

    public bool Available
    {
        get
        {
            if (!_uiProvider.CopyPasteBuffer.Any)
            {
                return false;
            }
            DangerWrapper availableItem = _uiProvider.CopyPasteBuffer.Peek<DangerWrapper>();
            // The null-conditional comparison treats a missing workplace (null) and an existing
            // danger with the same Id (true) alike, so only a definite false makes the paste
            // available.
            if (availableItem == null || _uiProvider.Workplace?.Dangers.Any(o => o.Id == availableItem.Id) != false)
            {
                return false;
            }
            return true;
        }
    }

    public PasteWorkplaceDangerCommand(IUiProvider uiProvider, IInfrastructureProvider infrastructureProvider)
    {
        _uiProvider = uiProvider;
        _infrastructureProvider = infrastructureProvider;
    }

    public void Execute()
    {
        // Execute repeats the check because callers may invoke it without consulting Available.
        if (!Available)
        {
            return;
        }
        Entities.Company.Workplace workplace = _uiProvider.Workplace;
        DangerWrapper copy = _uiProvider.CopyPasteBuffer.Peek<DangerWrapper>();
        if (!_uiProvider.Ask($"Создать копию опасности \"{copy.Name}\" для рабочего места \"{workplace.Name}\"?"))
        {
            return;
        }
        // The mapped danger, not the buffered one, is what gets stored and selected in the UI.
        var mapped = _infrastructureProvider.Mapper.Map<DangerWrapper>(copy);
        workplace.Dangers.Add(mapped);
        _uiProvider.ShowWorkplaceDanger(mapped);
        _uiProvider.SetDirty();
    }

    public Task ExecuteAsync()
    {
        Execute();
        return Task.CompletedTask;
    }
}
