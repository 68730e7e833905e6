/*
 * Adds to the selected workplace each buffered danger the user picks, skipping dangers whose Id
 * the workplace already holds. It then shows the first added danger and marks the data as changed.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Utils;

namespace RiskManagement.Application.Implementation.Commands.Workplace;

internal class PasteBatchWorkplaceDangerCommand : ICommand
{
    private readonly IUiProvider _uiProvider;
    private readonly IInfrastructureProvider _infrastructureProvider;

    public bool Available
    {
        get
        {
            var workplace = _uiProvider.Workplace;
            if (!_uiProvider.CopyPasteBuffer.Any || workplace == null)
            {
                return false;
            }
            // The command is available only when at least one buffered danger has an Id absent
            // from the workplace. For example, buffered Ids 1, 2 and 3 against an existing 2 leave
            // 1 and 3.
            return _uiProvider.CopyPasteBuffer.Select<DangerWrapper>()
                .Where(o =>
                    !workplace.Dangers.Any(p => p.Id == o.Id))
                .Any();
        }
    }

    public PasteBatchWorkplaceDangerCommand(IUiProvider uiProvider, IInfrastructureProvider infrastructureProvider)
    {
        _uiProvider = uiProvider;
        _infrastructureProvider = infrastructureProvider;
    }

    public void Execute()
    {
        // Rechecks availability, so a direct call with an empty buffer or no workplace does
        // nothing.
        if (!Available)
        {
            return;
        }
        var workplace = _uiProvider.Workplace;
        var dangers = _uiProvider.CopyPasteBuffer.Select<DangerWrapper>()
            .Where(o =>
                !workplace.Dangers.Any(p => p.Id == o.Id)).ToArray();
        var selected = _uiProvider.SelectBufferedItems(dangers, o => _infrastructureProvider.Mapper.Map<DangerWrapper>(o));
        // An empty selection returns early, so the workplace is neither changed nor marked dirty.
        if (!selected.Any())
        {
            return;
        }
        workplace.Dangers.AddRange(selected);
        _uiProvider.ShowWorkplaceDanger(selected.First());
        _uiProvider.SetDirty();
    }

    public Task ExecuteAsync()
    {
        Execute();
        return Task.CompletedTask;
    }
}
