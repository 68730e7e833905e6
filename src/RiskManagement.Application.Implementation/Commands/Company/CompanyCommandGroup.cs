/*
 * Creates, once, the six commands that act on the company selected in the UI, and exposes each as
 * a read-only ICommand property. The same provider instances go to every command, so all of them
 * share whatever state those providers hold, such as the current selection. Each command gets only
 * the providers it needs.
 */
using Awesome.Net.WritableOptions;
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Options;
using RiskManagement.Reporting.Interfaces;

namespace RiskManagement.Application.Implementation.Commands.Company;

public class CompanyCommandGroup
{
	public ICommand CreateDepartmentCommand { get; }
	public ICommand PasteDepartmentCommand { get; }
	public ICommand PasteBatchDepartmentCommand { get; }
	public ICommand DeleteCompanyCommand { get; }
	public ICommand CreateReportsCommand { get; }
	public ICommand MeasureParametersBatchAssignCommand { get; }

	public CompanyCommandGroup(
		IUiProvider uiProvider,
		IRepositoryProvider repositoryProvider,
		IInfrastructureProvider infrastructureProvider,
		IPreReportValidationService preReportValidationService,
		IReportingManager reportingManager,
		IWritableOptions<SessionOptions> sessionOptions
	)
	{
		CreateDepartmentCommand = new CreateDepartmentCommand(uiProvider);
		PasteDepartmentCommand = new PasteDepartmentCommand(uiProvider, infrastructureProvider);
		PasteBatchDepartmentCommand = new PasteBatchDepartmentCommand(uiProvider, infrastructureProvider);
		DeleteCompanyCommand = new DeleteCompanyCommand(uiProvider, repositoryProvider, infrastructureProvider);
		// Only the report command gets the pre-report validation service, the reporting manager
		// and the writable session options.
		CreateReportsCommand = new CreateReportsCommand(uiProvider, infrastructureProvider, preReportValidationService, reportingManager, sessionOptions);
		MeasureParametersBatchAssignCommand = new MeasureParametersBatchAssignCommand(uiProvider, infrastructureProvider, repositoryProvider);
	}
}
