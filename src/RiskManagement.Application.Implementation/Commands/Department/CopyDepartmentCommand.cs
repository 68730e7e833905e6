/*
 * Puts the selected department into the shared copy-paste buffer, where a later paste command can
 * take it.
 */
using RiskManagement.Application.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Department;

internal class CopyDepartmentCommand : ICommand
{
	private readonly IUiProvider _uiProvider;

	public bool Available => _uiProvider.Department != null;

	public CopyDepartmentCommand(IUiProvider uiProvider)
	{
		_uiProvider = uiProvider;
	}

	public void Execute()
	{
		_uiProvider.CopyPasteBuffer.Push(_uiProvider.Department);
	}

	public Task ExecuteAsync()
	{
		Execute();
		return Task.CompletedTask;
	}
}
