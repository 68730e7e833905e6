/*
 * Generates every report of a user-chosen provider for the current company and moves the produced
 * files into a folder the user picks. The company is validated first. Choosing the provider, the
 * external data and the folder are separate dialogs, and cancelling any of them ends the command
 * without a message. The file work runs on a worker thread with the busy flag set, and the flag is
 * cleared in all outcomes.
 */
using Awesome.Net.WritableOptions;
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Options;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Exceptions;

namespace RiskManagement.Application.Implementation.Commands.Company;

internal class CreateReportsCommand : ICommand
{
	private readonly IUiProvider _uiProvider;
	private readonly IInfrastructureProvider _infrastructureProvider;
	private readonly IPreReportValidationService _preReportValidationService;
	private readonly IReportingManager _reportingManager;
	private readonly IWritableOptions<SessionOptions> _sessionOptions;

	/// <summary>
	/// Requires a saved company (Id other than 0). ExecuteAsync itself only checks for null and
	/// leaves the unsaved case to the validation service, which reports it as an error.
	/// </summary>
	public bool Available => _uiProvider.Company != null && _uiProvider.Company.Id != 0;

	public CreateReportsCommand(
		IUiProvider uiProvider,
		IInfrastructureProvider infrastructureProvider,
		IPreReportValidationService preReportValidationService,
		IReportingManager reportingManager,
		IWritableOptions<SessionOptions> sessionOptions
	)
	{
		_uiProvider = uiProvider;
		_infrastructureProvider = infrastructureProvider;
		_preReportValidationService = preReportValidationService;
		_reportingManager = reportingManager;
		_sessionOptions = sessionOptions;
	}

	public void Execute()
	{
		// Synchronous entry point that blocks the caller until ExecuteAsync completes.
		ExecuteAsync().GetAwaiter().GetResult();
	}

	public async Task ExecuteAsync()
	{
		var company = _uiProvider.Company;
		if (company == null)
		{
			return;
		}

		// Every validation message is shown, one per line, and nothing is asked of the user while
		// any error remains.
		var errors = _preReportValidationService.Validate(company);
		if (errors.Any())
		{
			_uiProvider.Error(string.Join(Environment.NewLine, errors));
			return;
		}

		var provider = _uiProvider.SelectReportProvider(_reportingManager, _sessionOptions);
		if (provider == null)
		{
			return;
		}

		var data = _uiProvider.GetReportExternalData(_sessionOptions);
		if (data == null)
		{
			return;
		}

		var directory = _uiProvider.BrowseDirectory();
		if (string.IsNullOrEmpty(directory))
		{
			return;
		}

		_uiProvider.SetBusy(true);
		try
		{
			// Reports are produced one after another in the order the provider lists them. An
			// exception inside the worker surfaces at this await and reaches the catch blocks
			// below.
			await Task.Run(async () =>
			{
				foreach (var report in provider.GetReports())
				{
					var files = await provider.ProvideAsync(report, company, data);
					foreach (var file in files)
					{
						// Only the file name is kept. For example, temp\plan.docx with directory
						// out becomes out\plan.docx.
						var target = Path.Combine(directory, Path.GetFileName(file));
						// If the provider already wrote the file at the target path, copying and
						// deleting are skipped; otherwise deleting would remove the only copy. In
						// all other cases an existing target file is overwritten and the source is
						// then deleted.
						if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(target), StringComparison.Ordinal))
						{
							File.Copy(file, target, true);
							File.Delete(file);
						}
					}
				}
			});

			_uiProvider.Info("Готово");
		}
		catch (ReportingException e)
		{
			// ReportingException messages are shown as they are and are not logged.
			_uiProvider.Error(e.Message);
		}
		catch (Exception e)
		{
			// Any other failure, including IO errors while moving files, is logged with the
			// company id, and the user sees a generic message.
			_infrastructureProvider.Logger.LogError(e, $"An error occured while creating reports for company {company.Id}");
			_uiProvider.Error("Произошла непредвиденная ошибка");
		}
		finally
		{
			_uiProvider.SetBusy(false);
		}
	}
}
