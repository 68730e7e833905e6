/*
 * Main desktop window. Its directories tab edits dangers and their reference lists, and its
 * companies tab edits companies, departments and workplaces. It also serves itself to command
 * groups as UI, repository, infrastructure and global prof standard provider. The constructor
 * stores the injected services and builds five command groups around the form. It then wires tab
 * switching, a Ctrl+S shortcut fed by a global keyboard hook, and dirty tracking. When the window
 * is first shown it turns busy mode on, loads the directories part, then the companies part, and
 * turns busy mode off. The Dirty property keeps the caption, the save and cancel buttons and the
 * toolbar consistent with unsaved changes.
 */
using AutoMapper;
using Awesome.Net.WritableOptions;
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Implementation.Commands.Company;
using RiskManagement.Application.Implementation.Commands.Department;
using RiskManagement.Application.Implementation.Commands.Toolbar;
using RiskManagement.Application.Implementation.Commands.Workplace;
using RiskManagement.Application.Implementation.Commands.WorkplaceDanger;
using RiskManagement.Application.Implementation.Services;
using RiskManagement.Application.Implementation.Services.DirectoryItemChangeHandlers;
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Options;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs;
using RiskManagement.DesktopUI.Dialogs.Tools;
using RiskManagement.DesktopUI.Hooks;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Reporting.Interfaces;
using RiskManagement.Reporting.Interfaces.Abstractions;
using Microsoft.Extensions.Configuration;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm : Form, IUiProvider, IRepositoryProvider, IInfrastructureProvider, IGlobalProfStandardProvider
    {
        /// <summary>
        /// Base window caption. The Dirty setter appends an asterisk to it while there are unsaved
        /// changes and restores it unchanged when the flag is cleared.
        /// </summary>
        private const string FORM_TITLE = @"АРМ ""Безопасность""";
        private const string VALIDATION_MSG_DEFAULT = "Необходимо задать значение";

        /// <summary>
        /// Directory repositories. In this code they are read only in
        /// RefreshDirectoryAutocompleteSourcesAsync, where each one fills its matching autocomplete
        /// collection. The danger repository is filtered to non-archived entries there.
        /// </summary>
        private readonly ISearchableRepository<Danger> _dangerRepository;
        private readonly IExtendedDirectoryRepository<ProfStandardCode> _profStandardRepository;
        private readonly ISimpleDirectoryRepository<Consequence> _consequenceRepository;
        private readonly ISimpleDirectoryRepository<DangerFactor> _dangerFactorRepository;
        private readonly ISimpleDirectoryRepository<DangerSource> _dangerSourceRepository;
        private readonly ISimpleDirectoryRepository<EstimateObject> _estimateObjectRepository;
        private readonly ISimpleDirectoryRepository<Exposure> _exposureRepository;
        private readonly ISimpleDirectoryRepository<Frequency> _frequencyRepository;
        private readonly ISimpleDirectoryRepository<Measure> _measureRepository;
        /// <summary>
        /// The company, department and workplace repositories are handed out through the
        /// IRepositoryProvider properties below, so command groups reach data through the form.
        /// </summary>
        private readonly ISearchableRepository<Company> _companyRepository;
        private readonly IEntityRepository<Department> _departmentRepository;
        private readonly IEntityRepository<Workplace> _workplaceRepository;
        private readonly IEntityRepository<Employee> _employeeRepository;
        private readonly Estimator _estimator;
        private readonly IOutputValueFormatter _outputValueFormatter;
        private readonly IRiskLevelResolver _riskLevelResolver;
        private readonly IDirectoryChangeService _directoryChangeService;
        private readonly DangerChangeHandler _dangerChangeHandler;
        private readonly CompanyDirectoryItemChangeHandler _companyDirectoryItemChangeHandler;
        private readonly WorkplaceDangerChangeHandler _workplaceDangerChangeHandler;
        private readonly ICompanyChartDataProviderFactory _chartDataProviderFactory;
        private readonly ILogger<MainForm> _logger;
        private readonly IMapper _mapper;
        /// <summary>
        /// Global hook injected from outside. Every key event it reports is forwarded to
        /// _keystrokeReader, which raises CtrlS. Because the hook is global, the Ctrl+S handler
        /// checks that this form is active before saving.
        /// </summary>
        private readonly GlobalKeyboardHook _keyInterceptor;
        private readonly KeystrokeReader _keystrokeReader;

        /// <summary>
        /// Each group is built in the constructor with the form passed for its provider parameters.
        /// These fields are readonly, so the groups live as long as the form.
        /// </summary>
        private readonly ToolbarCommandGroup _toolbarCommandGroup;
        private readonly CompanyCommandGroup _companyCommandGroup;
        private readonly DepartmentCommandGroup _departmentCommandGroup;
        private readonly WorkplaceCommandGroup _workplaceCommandGroup;
        private readonly WorkplaceDangerCommandGroup _workplaceDangerCommandGroup;

        /// <summary>
        /// Autocomplete collections are not created in the shown constructor.
        /// RefreshDirectoryAutocompleteSourcesAsync calls Clear on all nine directory collections,
        /// so they must be assigned before it runs or it throws a NullReferenceException.
        /// </summary>
        private AutoCompleteStringCollection _companiesAutoCompleteSource;

        private Company _company;
        private CompanyView _companyView;
        private bool _omitCompanyChanges;

        private Department _department;

        private Workplace _workplace;

        private bool _omitMassCheckBoxEvents;
        private bool _omitWorkplaceDangerItemCheckEvent;
        private DangerWrapper _workplaceDanger;
        private IReadOnlyCollection<IDirectoryInputHandler> _workplaceInputHandlers;
        private IReadOnlyCollection<IDirectoryInputHandler> _directoryInputHandlers;
        private readonly List<DangerWrapper> _workplaceDangersSupportingList = new List<DangerWrapper>();
        private readonly Color _normalSelectionColor = Color.FromArgb(0, 120, 215);
        private readonly Color _archivedItemColor = Color.FromArgb(180, 180, 180);
        private readonly Color _archivedItemColorGlobalProfStandardMode = Color.FromArgb(132, 178, 176);

        private AutoCompleteStringCollection _dangersAutoCompleteSource;
        private AutoCompleteStringCollection _profStandardCodesAutoCompleteSource;
        private AutoCompleteStringCollection _dangerFactorsAutoCompleteSource;
        private AutoCompleteStringCollection _dangerSourcesAutoCompleteSource;
        private AutoCompleteStringCollection _consequencesAutoCompleteSource;
        private AutoCompleteStringCollection _exposuresAutoCompleteSource;
        private AutoCompleteStringCollection _frequenciesAutoCompleteSource;
        private AutoCompleteStringCollection _estimateObjectsAutoCompleteSource;
        private AutoCompleteStringCollection _measuresAutoCompleteSource;

        /// <summary>
        /// Currently selected global prof standard code, or null. After a tab switch the
        /// globalProfStandard input is enabled only while this is null on the directories tab.
        /// SetBusy passes this value back into SetGlobalProfStandardCode on every call.
        /// </summary>
        private ProfStandardCode _globalProfStandardCode;
        private Danger _danger;
        private bool _omitDirectoryChanges;
        private bool _showArchivedDangers;
        /// <summary>
        /// Backing field for Dirty. Assign through the property instead, so the caption, buttons
        /// and DirtyChanged subscribers stay in step with it.
        /// </summary>
        private bool _dirtyFlag;

        /// <summary>
        /// Designer-managed fields. They stay null until InitializeComponent runs, which is why the
        /// constructor touches tab, statusLabelVersion and the other controls only after that call.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button save;
        private Button cancel;
        private TabControl tab;
        private TabPage tabDirectories;
        private TabPage tabCompanies;
        private Panel companyPanel;
        private TextBox companyNote;
        private Label label10;
        private TextBox companyShortName;
        private Label label9;
        private TextBox companyChiefName;
        private Label label8;
        private TextBox companyChiefPosition;
        private Label label7;
        private TextBox companyInn;
        private Label label6;
        private TextBox companyAddress;
        private Label label5;
        private TextBox companyName;
        private Label label4;
        private Panel workplacePanel;
        private TextBox workplaceName;
        private Label label11;
        private TextBox workplaceClassifierCode;
        private Label label13;
        private TextBox workplaceCode;
        private Label label12;
        private Label label14;
        private NumericUpDown workplaceEmployeeCount;
        private Label label15;
        private TextBox workplaceProfStandardCode;
        private CheckedListBox workplaceDangers;
        private Label label16;
        private Button estimate;
        private DataGridView companyDangerEstimates;
        private Button addDepartment;
        private Panel departmentPanel;
        private TextBox departmentAddress;
        private Label label18;
        private TextBox departmentName;
        private Label label19;
        private Button addWorkplace;
        private TextBox departmentNote;
        private Label label20;
        private ErrorProvider errorProvider;
        private Button createReports;
        private PictureBox busyIndicator;
        private SplitContainer dangersSplitContainer;
        private TableLayoutPanel directoriesTableLayoutPanel;
        private Panel panel1;
        private Button createDanger;
        private TextBox dangerSearch;
        private Label label1;
        private ListBox dangerList;
        private Panel dangerPanel;
        private TextBox dangerName;
        private Label label2;
        private SplitContainer companiesSplitContainer;
        private Panel workplaceDangerPanel;
        private TextBox workplaceDangerName;
        private Label label17;
        private TableLayoutPanel companiesTableLayoutPanel;
        private TreeView companyTree;
        private Panel panel3;
        private Button createCompany;
        private TextBox companySearch;
        private Label label3;
        private SimpleAutocompleteTextBox workplaceProfStandardCodeSearch;
        private DirectoryItemGroup dangerProfStandardCodeInput;
        private DirectoryItemGroup dangerFrequencyInput;
        private DirectoryItemGroup dangerExposuresInput;
        private DirectoryItemGroup dangerConsequencesInput;
        private DirectoryItemGroup dangerSourcesInput;
        private DirectoryItemGroup dangerEstimationObjectsInput;
        private DirectoryItemGroup dangerMeasuresInput;
        private DirectoryItemGroup dangerFactorsInput;
        private DirectoryItemGroup workplaceDangerFactorsInput;
        private DirectoryItemGroup workplaceMeasuresInput;
        private DirectoryItemGroup workplaceEstimationObjectsInput;
        private DirectoryItemGroup workplaceDangerSourcesInput;
        private DirectoryItemGroup workplaceDangerConsequencesInput;
        private DirectoryItemGroup workplaceDangerExposureInput;
        private DirectoryItemGroup workplaceFrequencyInput;
        private ImageList treeImages;
        private Panel panel2;
        private Panel panel4;
        private SimpleAutocompleteTextBox globalProfStandard;
        private Button dropGlobalProfStandard;
        private ToolStrip toolStrip;
        private ToolStripButton assignDangersBySample;
        private ToolTip toolTip;
        private TextBox dangerCategory;
        private Label label21;
        private ToolStripButton dangersBatchAssign;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel toolStripLabel1;
        private Panel panel5;
        private CheckBox checkWorkplaceDangers;
        private Button appendWorkplaceDanger;
        private SimpleAutocompleteTextBox workplaceDangerSelector;
        private TextBox companyEmail;
        private Label label22;
        private Label label25;
        private Label label24;
        private Label label27;
        private Label label26;
        private Label label23;
        private TextBox companyOkogu;
        private TextBox companyOkpo;
        private TextBox companyOkato;
        private TextBox companyOkved;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabelVersion;
        private ToolStripStatusLabel statusLabelUser;
        private ToolStripButton createProfStandardBySample;
        private ToolStripButton dangersBatchUnlink;
        private ContextMenuStrip dangersContextMenu;
        private Button showStatistics;
        private TextBox companyPhysicalAddress;
        private Label label28;
        private Button manageCommissions;

        /// <summary>
        /// reportingManager, preReportValidationService and sessionOptions are not stored. They are
        /// only forwarded to CompanyCommandGroup, so any other use needs a new field.
        /// </summary>
        public MainForm(ISearchableRepository<Danger> dangerRepository,
                        ISimpleDirectoryRepository<Consequence> consequenceRepository,
                        ISimpleDirectoryRepository<DangerFactor> dangerFactorRepository,
                        ISimpleDirectoryRepository<DangerSource> dangerSourceRepository,
                        ISimpleDirectoryRepository<EstimateObject> estimateObjectRepository,
                        ISimpleDirectoryRepository<Exposure> exposureRepository,
                        ISimpleDirectoryRepository<Frequency> frequencyRepository,
                        ISimpleDirectoryRepository<Measure> measureRepository,
                        IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository,
                        ISearchableRepository<Company> companyRepository,
                        IEntityRepository<Department> departmentRepository,
                        IEntityRepository<Workplace> workplaceRepository,
                        IEntityRepository<Employee> employeeRepository,
                        Estimator estimator,
                        IOutputValueFormatter outputValueFormatter,
                        IRiskLevelResolver riskLevelResolver,
                        IReportingManager reportingManager,
                        IDirectoryChangeService directoryChangeService,
                        DangerChangeHandler dangerChangeHandler,
                        CompanyDirectoryItemChangeHandler companyDirectoryItemChangeHandler,
                        WorkplaceDangerChangeHandler workplaceDangerChangeHandler,
                        ICompanyChartDataProviderFactory chartDataProviderFactory,
                        IPreReportValidationService preReportValidationService,
                        ILogger<MainForm> logger,
                        IMapper mapper,
                        GlobalKeyboardHook globalHook,
                        IWritableOptions<SessionOptions> sessionOptions)
        {
            _dangerRepository = dangerRepository;
            _consequenceRepository = consequenceRepository;
            _dangerFactorRepository = dangerFactorRepository;
            _dangerSourceRepository = dangerSourceRepository;
            _estimateObjectRepository = estimateObjectRepository;
            _exposureRepository = exposureRepository;
            _frequencyRepository = frequencyRepository;
            _measureRepository = measureRepository;
            _profStandardRepository = profStandardRepository;
            _companyRepository = companyRepository;
            _departmentRepository = departmentRepository;
            _workplaceRepository = workplaceRepository;
            _employeeRepository = employeeRepository;
            _estimator = estimator;
            _outputValueFormatter = outputValueFormatter;
            _riskLevelResolver = riskLevelResolver;
            _directoryChangeService = directoryChangeService;
            _dangerChangeHandler = dangerChangeHandler;
            _companyDirectoryItemChangeHandler = companyDirectoryItemChangeHandler;
            _workplaceDangerChangeHandler = workplaceDangerChangeHandler;
            _chartDataProviderFactory = chartDataProviderFactory;
            _logger = logger;
            _mapper = mapper;
            _keyInterceptor = globalHook;
            // A new KeystrokeReader is created for each form and fed solely by the keyboard hook
            // subscription further down.
            _keystrokeReader = new KeystrokeReader();
            Text = FORM_TITLE;

            // The same form instance fills every provider slot of the toolbar group: UI,
            // repository, infrastructure and global prof standard access all resolve to this
            // window.
            _toolbarCommandGroup = new ToolbarCommandGroup(this, this, this, this);
            _companyCommandGroup = new CompanyCommandGroup(this, this, this, preReportValidationService, reportingManager, sessionOptions);
            _departmentCommandGroup = new DepartmentCommandGroup(this, this, this);
            _workplaceCommandGroup = new WorkplaceCommandGroup(this, this, this);
            _workplaceDangerCommandGroup = new WorkplaceDangerCommandGroup(this, this, this);

            // Builds all controls. Every later line that reads or subscribes to a control depends
            // on this call having run first.
            InitializeComponent();

            statusLabelVersion.Text = $"Версия: {GetVersionString()}";

            // Cancelling Selecting while Dirty is true keeps the user on the current tab until
            // changes are saved or discarded. For example, an unsaved company edit blocks
            // switching to the directories tab.
            tab.Selecting += (_, args) => args.Cancel = Dirty;
            // Runs after each successful switch. The input becomes enabled only when the
            // directories tab is selected and no global code is set; otherwise it is disabled.
            tab.Selected += (_, _) => globalProfStandard.Enabled = IsDirectoryMode && _globalProfStandardCode == null;

            // This async lambda is an event handler, so the shortcut does not wait for SaveAsync
            // to finish. A second Ctrl+S during a save triggers another save only if Dirty is
            // still true at that moment.
            _keystrokeReader.CtrlS += async () =>
                                      {
                                          // The global hook also reports keys typed in other
                                          // windows and in modal dialogs. Requiring ActiveForm to
                                          // be this form and Dirty to be true stops a save from
                                          // firing there or when nothing changed.
                                          if (Form.ActiveForm == this && Dirty)
                                          {
                                              // поле с фокусом не проверено, его привязка еще не записала введенное
                                              ValidateChildren();
                                              await SaveAsync();
                                          }
                                      };

            // Forwards the virtual key code and key state of every global key event.
            // KeystrokeReader decides from these when the Ctrl+S combination has occurred.
            _keyInterceptor.KeyboardPressed += (_, args) => _keystrokeReader.Register(args.KeyboardData.VirtualCode, args.KeyboardState);

            // While there are unsaved changes the toolbar is disabled, so toolbar commands cannot
            // run on top of pending edits. It is re-enabled when Dirty becomes false.
            DirtyChanged += (_, flag) => toolStrip.Enabled = !flag;

            // Loading runs after the window is visible. The directories part is awaited fully
            // before the companies part starts. SetBusy goes through Invoke so the control updates
            // are marshalled to the UI thread.
            Shown += async (_, _) =>
            {
                Invoke(new Action(() => SetBusy()));
                await InitializeDirectoriesPartAsync();
                await InitializeCompaniesPartAsync();
                Invoke(new Action(() => SetBusy(false)));
            };
        }

        /// <summary>
        /// ISearchableRepository&lt;Company&gt; is returned as IEntityRepository&lt;Company&gt;,
        /// which compiles only because the searchable interface derives from or implements the
        /// entity one.
        /// </summary>
        public IEntityRepository<Company> CompanyRepository => _companyRepository;
        public IEntityRepository<Department> DepartmentRepository => _departmentRepository;
        public IEntityRepository<Workplace> WorkplaceRepository => _workplaceRepository;
        public IExtendedDirectoryRepository<ProfStandardCode> ProfStandardRepository => _profStandardRepository;
        public ISearchableRepository<Danger> DangerRepository => _dangerRepository;

        /// <summary>
        /// Raised on every assignment to Dirty, even when the value does not change, with the new
        /// flag as argument.
        /// </summary>
        private event EventHandler<bool> DirtyChanged;

        /// <summary>
        /// Any assignment updates the caption, both buttons and subscribers. Setting true twice
        /// raises DirtyChanged twice.
        /// </summary>
        private bool Dirty
        {
            get => _dirtyFlag;

            set
            {
                _dirtyFlag = value;
                Text = value ? $"{FORM_TITLE}*" : FORM_TITLE;
                save.Enabled = value;
                cancel.Enabled = value;
                DirtyChanged?.Invoke(this, _dirtyFlag);
            }
        }

        /// <summary>
        /// True only while the directories tab is selected. The tab-switch handler uses it to
        /// decide whether the global prof standard input is available.
        /// </summary>
        private bool IsDirectoryMode => tab.SelectedTab == tabDirectories;

        public void SetUser(string user)
        {
            statusLabelUser.Text = user;
        }

        /// <summary>
        /// Public way for callers outside the form to mark unsaved changes. It can only raise the
        /// flag; nothing in this method clears it.
        /// </summary>
        public void SetDirty()
        {
            Dirty = true;
        }

        /// <summary>
        /// SetBusy() disables the tab control and toolbar and shows the spinner. Save and cancel
        /// stay enabled only when there are changes and the form is not busy. For example,
        /// SetBusy(false) with Dirty true re-enables both buttons, while SetBusy(true) disables
        /// them regardless.
        /// </summary>
        public void SetBusy(bool flag = true)
        {
            tab.Enabled = !flag;
            save.Enabled = Dirty && !flag;
            cancel.Enabled = Dirty && !flag;
            toolStrip.Enabled = !flag;
            busyIndicator.Visible = flag;
            busyIndicator.Enabled = flag;
            // Re-applies the current global code and passes !flag as its second argument, so it is
            // called with false while busy and true afterwards.
            SetGlobalProfStandardCode(_globalProfStandardCode, !flag);
        }

        /// <summary>
        /// The Clear calls run synchronously on the caller's thread before the task starts, so this
        /// method is meant to be called from the UI thread. The returned task completes only after
        /// all nine collections have been refilled.
        /// </summary>
        public Task RefreshDirectoryAutocompleteSourcesAsync()
        {
            _dangersAutoCompleteSource.Clear();
            _profStandardCodesAutoCompleteSource.Clear();
            _dangerFactorsAutoCompleteSource.Clear();
            _dangerSourcesAutoCompleteSource.Clear();
            _consequencesAutoCompleteSource.Clear();
            _exposuresAutoCompleteSource.Clear();
            _frequenciesAutoCompleteSource.Clear();
            _estimateObjectsAutoCompleteSource.Clear();
            _measuresAutoCompleteSource.Clear();

            return Task.Run(() =>
            {
                // подсказки привязаны к полям ввода: наполняются в потоке UI
                void AddRange(AutoCompleteStringCollection source, string[] values) => Invoke(new Action(() => source.AddRange(values)));

                // Each repository is read on a thread-pool thread, and each AddRange is applied on
                // the UI thread through Invoke. Dangers are filtered to non-archived entries and
                // turned into text with their ToString; the other directories supply string values
                // through GetValues.
                AddRange(_dangersAutoCompleteSource, _dangerRepository.GetAll(o => !o.IsArchived)
                                                                            .Select(o => $"{o}")
                                                                            .ToArray());
                AddRange(_profStandardCodesAutoCompleteSource, _profStandardRepository.GetValues().ToArray());
                AddRange(_dangerFactorsAutoCompleteSource, _dangerFactorRepository.GetValues().ToArray());
                AddRange(_dangerSourcesAutoCompleteSource, _dangerSourceRepository.GetValues().ToArray());
                AddRange(_consequencesAutoCompleteSource, _consequenceRepository.GetValues().ToArray());
                AddRange(_exposuresAutoCompleteSource, _exposureRepository.GetValues().ToArray());
                AddRange(_frequenciesAutoCompleteSource, _frequencyRepository.GetValues().ToArray());
                AddRange(_estimateObjectsAutoCompleteSource, _estimateObjectRepository.GetValues().ToArray());
                AddRange(_measuresAutoCompleteSource, _measureRepository.GetValues().ToArray());
            });
        }

        /// <summary>
        /// IUiProvider message helpers. They delegate to MessageBoxHelper, so Ask returns that
        /// helper's yes/no answer as a bool.
        /// </summary>
        public bool Ask(string message) => Helpers.MessageBoxHelper.Ask(message);
        public void Error(string message) => Helpers.MessageBoxHelper.Error(message);
        public void Info(string message) => Helpers.MessageBoxHelper.Info(message);

        public ILogger<IInfrastructureProvider> Logger => _logger;
        public IMapper Mapper => _mapper;
        /// <summary>
        /// Every caller gets the same process-wide buffer instance, so items copied through one
        /// command group are visible to all others.
        /// </summary>
        public ICopyPasteBuffer CopyPasteBuffer => DesktopUI.CopyPasteBuffer.Instance;

        /// <summary>
        /// Returns string.Empty, not null, when the user cancels. Callers should test for an empty
        /// path. The dialog is disposed on return.
        /// </summary>
        public string BrowseDirectory()
        {
            using var folderBrowser = new FolderBrowserDialog();
            return folderBrowser.ShowDialog() != DialogResult.OK ? string.Empty : folderBrowser.SelectedPath;
        }

        /// <summary>
        /// Offers the manager's ReportProviders in a modal dialog. It returns null on cancel,
        /// otherwise the provider the user picked; the form is disposed on return.
        /// </summary>
        public IReportProvider SelectReportProvider(IReportingManager reportingManager, IWritableOptions<SessionOptions> sessionOptions)
        {
            using var frm = new ReportProviderSelectionForm(reportingManager.ReportProviders, sessionOptions);
            return frm.ShowDialog() != DialogResult.OK ? null : frm.Provider;
        }

        /// <summary>
        /// Shows the external report data input form with the session options. It returns null
        /// unless the user confirms, in which case it returns the entered key/value data.
        /// </summary>
        public IReadOnlyDictionary<string, object> GetReportExternalData(IWritableOptions<SessionOptions> sessionOptions)
        {
            using var frm = new global::DesktopUI.Dialogs.Reporting.ReportExternalDataInputForm(sessionOptions);
            return frm.ShowDialog() != DialogResult.OK ? null : frm.Data;
        }

        /// <summary>
        /// Shows the buffered items in a modal form whose callback clears the shared copy-paste
        /// buffer. Cancelling or confirming with nothing checked yields an empty array. Otherwise
        /// each checked item is passed through selector, so three checked rows give a three-element
        /// result in the form's order.
        /// </summary>
        public IReadOnlyCollection<T> SelectBufferedItems<T>(IReadOnlyCollection<T> source, Func<object, T> selector) where T : class
        {
            using var frm = new BufferForm(source, () => CopyPasteBuffer.Clear());
            return frm.ShowDialog() != DialogResult.OK || !frm.CheckedItems.Any() ? Array.Empty<T>() : frm.CheckedItems.Select(selector).ToArray();
        }
    }
}
