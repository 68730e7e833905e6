/*
 * User interface contract that commands drive. It exposes the current company, department,
 * workplace and danger selection together with the copy buffer. It also offers dialogs, messages,
 * busy and changed flags, and tree navigation. Dialog methods return the user's choice, and the
 * commands treat a null or empty result as cancellation.
 */
using Awesome.Net.WritableOptions;
using RiskManagement.Application.Interfaces.Options;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;

namespace RiskManagement.Application.Interfaces;

/// <summary> Пользовательский интерфейс, с которым работают команды. </summary>
public interface IUiProvider
{
    /// <summary>
    /// Commands check this for null and treat an Id of 0 as an unsaved company.
    /// </summary>
    Company Company { get; }

    Department Department { get; }

    Workplace Workplace { get; }

    DangerWrapper? WorkplaceDanger { get; }

    ICopyPasteBuffer CopyPasteBuffer { get; }

    bool Ask(string message);

    void Error(string message);

    void Info(string message);

    void SetDirty();

    /// <summary>
    /// Commands call this with true before long work and with false in a finally block.
    /// </summary>
    void SetBusy(bool flag = true);

    void ShowDepartment(Department department);

    void ShowWorkplace(Workplace workplace);

    void ShowWorkplaceDanger(DangerWrapper danger);

    void BuildTreeRestoringSelection();

    void ResetCompany();

    void SwitchToFirstTreeNode();

    void FilterDangers();

    Task RefreshDirectoryAutocompleteSourcesAsync();

    /// <summary>
    /// Commands pass a selector that turns a chosen buffered item, given as object, into the new
    /// item to insert.
    /// </summary>
    IReadOnlyCollection<T> SelectBufferedItems<T>(IReadOnlyCollection<T> source, Func<object, T> selector) where T : class;

    ProfStandardCode AssignDangersBySample(ISimpleDirectoryRepository<ProfStandardCode> repository, ProfStandardCode globalProfStandardCode);

    ProfStandardCode CreateProfStandardBySample(IExtendedDirectoryRepository<ProfStandardCode> repository);

    IReadOnlyCollection<Danger> DangersBatchAssign(ISearchableRepository<Danger> dangerRepository, IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository);

    IReadOnlyCollection<ProfStandardCode> DangersBatchUnlink(IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository);

    /// <summary>
    /// handleApply is the callback that receives the edited measures. The returned collection is
    /// what the command checks before rebuilding the tree.
    /// </summary>
    IReadOnlyCollection<MeasureWrapper> MeasureParametersBatchAssign(IReadOnlyCollection<MeasureWrapper> uniqueMeasures, Func<IReadOnlyCollection<MeasureWrapper>, Task> handleApply);

    IReportProvider SelectReportProvider(IReportingManager reportingManager, IWritableOptions<SessionOptions> sessionOptions);

    /// <summary>
    /// The command passes the result to the report provider as external data. The action plan
    /// builder reads a ReportDate entry from its external data.
    /// </summary>
    IReadOnlyDictionary<string, object> GetReportExternalData(IWritableOptions<SessionOptions> sessionOptions);

    /// <summary> Выбор папки; пустая строка, если выбор отменен. </summary>
    string BrowseDirectory();
}
