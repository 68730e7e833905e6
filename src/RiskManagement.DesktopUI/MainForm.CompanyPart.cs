/*
 * Runs the company side of the main form: a tree of companies, departments, workplaces and
 * dangers, and a right-hand panel that is rebound to whichever entity the selected node carries.
 * SwitchView is the hub: it hides every panel, rebuilds the cached
 * _company/_department/_workplace/_workplaceDanger references from the node and its ancestors,
 * then calls the matching Show method. The shared _omitCompanyChanges flag keeps rebinding done in
 * code from setting Dirty. While Dirty is set, the tree, the search box and company creation are
 * locked until a save or cancel. InitializeCompaniesPartAsync has to run first, because it creates
 * the autocomplete source, builds the tree and wires the change, dirty and shortcut handlers.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Implementation.Commands.Company;
using RiskManagement.Application.Implementation.Commands.Department;
using RiskManagement.Application.Implementation.Commands.Workplace;
using RiskManagement.Application.Implementation.Commands.WorkplaceDanger;
using RiskManagement.Application.Interfaces;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DataAccess.Sqlite;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Tools.Company;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Estimate;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Reporting.Interfaces.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm : IUiProvider, IRepositoryProvider, IInfrastructureProvider, IGlobalProfStandardProvider
    {
        /// <summary>
        /// Resolution order is the cached _department, then the selected node's own tag, then
        /// FindParent on the selected node, so a cached value wins over the current selection.
        /// </summary>
        public Department Department => _department ?? companyTree.SelectedNode.Tag as Department ?? companyTree.SelectedNode.FindParent<Department>();

        public Company Company
        {
            // Same order as Department, but with null-conditional access, so with no cached
            // company and no selection this yields null.
            get => _company ?? companyTree.SelectedNode?.Tag as Company ?? companyTree.SelectedNode?.FindParent<Company>();
        }

        /// <summary>
        /// Returns null when the tree is empty instead of throwing on Nodes[0].
        /// </summary>
        public TreeNode GetFirstTreeNodeOrDefault()
        {
            return companyTree.Nodes.Count > 0
                ? companyTree.Nodes[0]
                : null;
        }

        /// <summary>
        /// After clearing the cache, the Company property falls back to the tree selection.
        /// </summary>
        public void ResetCompany() => _company = null;

        public void SwitchView(TreeNode node)
        {
            if (IsDirectoryMode)
            {
                return;
            }

            // The caller's flag is kept so that the finally block restores it. Nested paths such
            // as SelectCompanyNode or ShowDepartment change it in the middle.
            var omitChanges = _omitCompanyChanges;

            try
            {
                SuspendLayout();
                HideCompanyPanels();
                // Bindings are added to controls while the flag is set, so the change handler from
                // AssignChangeHandlers ignores them and Dirty stays unchanged.
                _omitCompanyChanges = true;
                _workplace = null;

                // Runs before the null check, so SwitchView(null) sets all four cached references
                // to null as well as hiding the panels.
                RefreshCompanyStructureReferences(node);

                // With no node, every panel stays hidden. The finally block still resumes layout
                // and restores the flag.
                if (node == null)
                {
                    return;
                }

                // The tag type picks the panel. A tag of any other type leaves all panels hidden.
                if (node.Tag is Company company)
                {
                    ShowCompany(company);
                }
                else if (node.Tag is Department department)
                {
                    ShowDepartment(department);
                }
                else if (node.Tag is Workplace workplace)
                {
                    ShowWorkplace(workplace);
                }
                else if (node.Tag is DangerWrapper workplaceDanger)
                {
                    ShowWorkplaceDanger(workplaceDanger);
                }

                node.SelectedImageIndex = GetNodeImageIndex(node);
            }
            finally
            {
                // Passing true makes layout that was deferred by SuspendLayout run at once.
                ResumeLayout(true);
                _omitCompanyChanges = omitChanges;
            }
        }

        /// <summary>
        /// The tree path and the old selected node are captured before BuildTree, so the same
        /// position can be found again in the rebuilt tree.
        /// </summary>
        public void BuildTreeRestoringSelection()
        {
            var path = GetTreePath();
            var selectedNode = companyTree.SelectedNode;
            BuildTree(_companyRepository.GetAll());
            var restoredNode = RestoreTreePath(path);

            // The view is switched only when the restored node carries an entity equal to the old
            // one. If the path now leads elsewhere, the panel is left untouched. An expanded node
            // stays expanded, but a collapsed one is not collapsed.
            if (selectedNode is not null && restoredNode is not null && selectedNode.Tag.Equals(restoredNode.Tag))
            {
                if (selectedNode.IsExpanded)
                {
                    restoredNode.Expand();
                }

                SwitchView(restoredNode);
            }

            companyTree.Focus();
        }

        /// <summary>
        /// Each reference is the nearest tag of that type on the node or its ancestors. For
        /// example, selecting a workplace gives _workplaceDanger = null, _workplace = that
        /// workplace, and its department and company above it.
        /// </summary>
        private void RefreshCompanyStructureReferences(TreeNode node)
        {
            _company = GetUpperNodeTagFromCurrent<Company>(node);
            _department = GetUpperNodeTagFromCurrent<Department>(node);
            _workplace = GetUpperNodeTagFromCurrent<Workplace>(node);
            _workplaceDanger = GetUpperNodeTagFromCurrent<DangerWrapper>(node);
        }

        /// <summary>
        /// Control setup is marshalled to the UI thread with Invoke, and the repository read in
        /// between runs on a worker thread.
        /// </summary>
        private async Task InitializeCompaniesPartAsync()
        {
            Invoke(new Action(() =>
            {
                // In directory mode, edits in the company panels are ignored from the start.
                _omitCompanyChanges = IsDirectoryMode;
                _companiesAutoCompleteSource = new AutoCompleteStringCollection();
                companySearch.AutoCompleteCustomSource = _companiesAutoCompleteSource;
                workplaceProfStandardCodeSearch.AutocompleteItems = _profStandardCodesAutoCompleteSource;
            }));

            // The source must exist before this call, because the refresh clears and refills it.
            await RefreshCompaniesAutocompleteSourcesAsync();

            Invoke(new Action(() =>
            {
                new CompanyTreeContextMenuStrip(companyTree, _companyCommandGroup, _departmentCommandGroup,
                    _workplaceCommandGroup, _workplaceDangerCommandGroup);

                BuildTreeRestoringSelection();

                // Any edit in a control under Panel2 marks the form dirty, unless the omit flag is
                // set by code that is rebinding.
                AssignChangeHandlers(companiesSplitContainer.Panel2.Controls, () =>
                {
                    if (_omitCompanyChanges)
                    {
                        return;
                    }

                    Dirty = true;
                });

                InitializeDepartmentPart();
                InitializeWorkplacePart();
                InitializeWorkplaceDangersPart();

                // The form starts with no panel shown and all references null, even if the
                // restored selection just switched the view.
                SwitchView(null);

                // While dirty, navigation and creation controls are disabled, so the user has to
                // save or cancel before moving to another entity. When the omit flag is set, this
                // is skipped.
                DirtyChanged += (_, flag) =>
                {
                    if (_omitCompanyChanges)
                    {
                        return;
                    }

                    companyTree.Enabled = !flag;
                    companySearch.Enabled = !flag;
                    createCompany.Enabled = !flag;
                    directoriesTableLayoutPanel.Enabled = !flag;
                };

                // Switching tabs recomputes the omit flag, so the company panels only react to
                // edits outside directory mode.
                tab.SelectedIndexChanged += (_, _) => { _omitCompanyChanges = IsDirectoryMode; };

                DirectoriesUpdated += (_, _) => SwitchView(companyTree.SelectedNode);

                // Copy works on departments, workplaces and dangers. A company node or no
                // selection does nothing.
                _keystrokeReader.CtrlC += () =>
                {
                    if (IsDirectoryMode)
                    {
                        return;
                    }

                    switch (companyTree.SelectedNode?.Tag)
                    {
                        case Entities.Company.Department:
                            _departmentCommandGroup.CopyDepartmentCommand.Execute();
                            break;
                        case Entities.Company.Workplace:
                            _workplaceCommandGroup.CopyWorkplaceCommand.Execute();
                            break;
                        case DangerWrapper:
                            _workplaceDangerCommandGroup.CopyWorkplaceDangerCommand.Execute();
                            break;
                    }
                };

                // Paste adds a child at the level below the selection: company takes a department,
                // department takes a workplace, workplace takes a danger. Danger nodes do nothing.
                _keystrokeReader.CtrlV += () =>
                {
                    if (IsDirectoryMode)
                    {
                        return;
                    }

                    switch (companyTree.SelectedNode?.Tag)
                    {
                        case Entities.Company.Company:
                            _companyCommandGroup.PasteDepartmentCommand.Execute();
                            break;
                        case Entities.Company.Department:
                            _departmentCommandGroup.PasteWorkplaceCommand.Execute();
                            break;
                        case Entities.Company.Workplace:
                            _workplaceCommandGroup.PasteWorkplaceDangerCommand.Execute();
                            break;
                    }
                };

                // Same levels as Ctrl+V, but using the batch paste commands.
                _keystrokeReader.CtrlShiftV += () =>
                {
                    if (IsDirectoryMode)
                    {
                        return;
                    }

                    switch (companyTree.SelectedNode?.Tag)
                    {
                        case Entities.Company.Company:
                            _companyCommandGroup.PasteBatchDepartmentCommand.Execute();
                            break;
                        case Entities.Company.Department:
                            _departmentCommandGroup.PasteBatchWorkplaceCommand.Execute();
                            break;
                        case Entities.Company.Workplace:
                            _workplaceCommandGroup.PasteBatchWorkplaceDangerCommand.Execute();
                            break;
                    }
                };
            }));
        }

        /// <summary>
        /// GetAll runs on the thread pool, and the collection is filled back on the UI thread. Both
        /// full and short names are added, so the search box suggests either.
        /// </summary>
        private Task RefreshCompaniesAutocompleteSourcesAsync()
        {
            return Task.Run(() =>
            {
                var companies = _companyRepository.GetAll();
                Invoke(new Action(() =>
                {
                    _companiesAutoCompleteSource.Clear();
                    _companiesAutoCompleteSource.AddRange(companies.Select(o => o.Name).ToArray());
                    _companiesAutoCompleteSource.AddRange(companies.Select(o => o.ShortName).ToArray());
                }));
            });
        }

        private void HideCompanyPanels()
        {
            // With the view set to None, ValidateCompanyInput checks nothing until a Show method
            // sets a view again.
            _companyView = CompanyView.None;

            foreach (var control in companiesSplitContainer.Panel2.Controls)
            {
                if (control is Panel panel)
                {
                    panel.Visible = false;
                }
            }
        }

        /// <summary>
        /// Bindings already on the panel are cleared before new ones are added. WinForms throws
        /// when a second binding targets the same Text property.
        /// </summary>
        private void ShowCompany(Company company)
        {
            _company = company;

            HideCompanyPanels();
            ClearDataBindings(companyPanel.Controls);

            companyPanel.Visible = true;
            companyName.DataBindings.Add(nameof(companyName.Text), company, nameof(Company.Name));
            companyShortName.DataBindings.Add(nameof(companyShortName.Text), company, nameof(Company.ShortName));
            companyInn.DataBindings.Add(nameof(companyInn.Text), company, nameof(Company.Inn));
            companyOkpo.DataBindings.Add(nameof(companyOkpo.Text), company, nameof(Company.Okpo));
            companyOkogu.DataBindings.Add(nameof(companyOkogu.Text), company, nameof(Company.Okogu));
            companyOkved.DataBindings.Add(nameof(companyOkved.Text), company, nameof(Company.Okved));
            companyOkato.DataBindings.Add(nameof(companyOkato.Text), company, nameof(Company.Okato));
            companyAddress.DataBindings.Add(nameof(companyAddress.Text), company, nameof(Company.Address));
            companyPhysicalAddress.DataBindings.Add(nameof(companyPhysicalAddress.Text), company, nameof(Company.PhysicalAddress));
            companyEmail.DataBindings.Add(nameof(companyEmail.Text), company, nameof(Company.Email));
            companyChiefPosition.DataBindings.Add(nameof(companyChiefPosition.Text), company, nameof(Company.ChiefPosition));
            companyChiefName.DataBindings.Add(nameof(companyChiefName.Text), company, nameof(Company.ChiefName));
            companyNote.DataBindings.Add(nameof(companyNote.Text), company, nameof(Company.Note));

            ShowEstimate();
            RefreshButtonsAvailability();

            // The view is set last, after all bindings and button states are in place.
            _companyView = CompanyView.Company;
        }

        private void RefreshButtonsAvailability()
        {
            // A null company or an Id of 0 counts as unsaved, so children, estimates and
            // statistics stay unavailable until the first save.
            var companySaved = (_company?.Id ?? 0) != 0;
            addDepartment.Enabled = companySaved;
            estimate.Enabled = companySaved;
            // Report availability comes from the command itself, not from the saved check.
            createReports.Enabled = _companyCommandGroup.CreateReportsCommand.Available;
            showStatistics.Enabled = companySaved;
        }

        private void FilterCompanies()
        {
            // The tree is rebuilt from the matches only, so companies that do not match disappear
            // until the next full rebuild.
            var result = _companyRepository.Suggest(companySearch.Text);
            BuildTree(result);
        }

        /// <summary>
        /// Only the required name fields of the current view are checked. Each error pairs a
        /// message with the control to flag. An empty list means the input is valid, and the None
        /// view always returns an empty list.
        /// </summary>
        private IReadOnlyCollection<(string, Control)> ValidateCompanyInput()
        {
            var errors = new List<(string, Control)>();

            if (_companyView == CompanyView.Company)
            {
                if (string.IsNullOrWhiteSpace(companyName.Text))
                {
                    errors.Add((VALIDATION_MSG_DEFAULT, companyName));
                }

                if (string.IsNullOrWhiteSpace(companyShortName.Text))
                {
                    errors.Add((VALIDATION_MSG_DEFAULT, companyShortName));
                }
            }
            else if (_companyView == CompanyView.Department)
            {
                if (string.IsNullOrWhiteSpace(departmentName.Text))
                {
                    errors.Add((VALIDATION_MSG_DEFAULT, departmentName));
                }
            }
            else if (_companyView == CompanyView.Workplace)
            {
                if (string.IsNullOrWhiteSpace(workplaceName.Text))
                {
                    errors.Add((VALIDATION_MSG_DEFAULT, workplaceName));
                }
            }
            else if (_companyView == CompanyView.Danger)
            {
                if (string.IsNullOrWhiteSpace(workplaceDangerName.Text))
                {
                    errors.Add((VALIDATION_MSG_DEFAULT, workplaceDangerName));
                }
            }

            return errors;
        }

        private void SelectCompanyNode()
        {
            if (_company == null)
            {
                return;
            }

            // Only root nodes are searched, matching by Id, and the first match is selected and
            // shown.
            foreach (TreeNode node in companyTree.Nodes)
            {
                if (node.Tag is Company company && company.Id == _company.Id)
                {
                    companyTree.SelectedNode = node;
                    SwitchView(node);
                    companyTree.Focus();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true when saved. Returns false when there is no company or when saving fails; in
        /// that case the error is logged and a message box is shown.
        /// </summary>
        private async Task<bool> SaveCompanyAsync()
        {
            if (_company is null)
            {
                return false;
            }

            try
            {
                // Newness is read before SaveAsync. The reload right after it uses _company.Id, so
                // _company is replaced by the instance the repository returns.
                var isNewCompany = _company.Id == default;
                await _companyRepository.SaveAsync(_company);
                _company = await _companyRepository.GetAsync(_company.Id);

                Invoke(new Action(() =>
                {
                    // A new company has no earlier tree path, so after a full rebuild it is found
                    // by Id. An existing company gets its earlier selection and expansion back.
                    if (isNewCompany)
                    {
                        BuildTree(_companyRepository.GetAll());
                        SelectCompanyNode();
                    }
                    else
                    {
                        BuildTreeRestoringSelection();
                    }

                    RefreshButtonsAvailability();
                }));
                return true;
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Exception while saving company {_company?.Id}");
                Invoke(new Action(() =>
                {
                    MessageBoxHelper.Error("Произошла ошибка сохранения данных");
                }));
                return false;
            }
        }

        private void CancelCompany()
        {
            // Dirty is cleared first so that the tree unlocks and AfterSelect is no longer
            // blocked. The tree is then rebuilt from the repository.
            Dirty = false;
            SwitchView(null);
            BuildTreeRestoringSelection();
        }

        /// <summary>
        /// Builds one column per distinct workplace across all shared dangers, then the measures
        /// and integral columns, and one row per danger. For example, danger A in workplaces 1 and
        /// 2 plus danger B in workplace 2 gives the columns workplace1, workplace2, measures and
        /// integralValue. Row A has V in both workplace cells, and row B only in workplace2.
        /// </summary>
        private void ShowEstimate()
        {
            companyDangerEstimates.Rows.Clear();
            companyDangerEstimates.Columns.Clear();

            // Both grids are emptied before this check, so a company without an estimate shows an
            // empty table.
            if (_company?.RiskEstimate is null)
            {
                return;
            }

            foreach (var column in _company.RiskEstimate.SharedDangerRiskEstimates
                .SelectMany(o => o.WorkplaceDangerRiskEstimates.Select(p => (p.WorkplaceId, p.WorkplaceName))).Distinct().ToArray())
            {
                companyDangerEstimates.Columns.Add($"workplace{column.WorkplaceId}", column.WorkplaceName);
            }

            companyDangerEstimates.Columns.Add("measures", "Меры");
            companyDangerEstimates.Columns.Add("integralValue", "Интегральная оценка риска");

            foreach (var dangerEstimate in _company.RiskEstimate.SharedDangerRiskEstimates)
            {
                companyDangerEstimates.Rows.Add();
                // Rows[^1] is the row that Rows.Add() just appended.
                var row = companyDangerEstimates.Rows[^1];
                row.HeaderCell.Value = dangerEstimate.DangerName;

                foreach (var workplaceDangerEstimate in dangerEstimate.WorkplaceDangerRiskEstimates)
                {
                    row.Cells[$"workplace{workplaceDangerEstimate.WorkplaceId}"].Value = "V";
                }

                row.Cells["measures"].Value = _outputValueFormatter.Format(dangerEstimate.Measures.Select(o => o.Value).ToArray());
                // The cell shows the value rounded to two places, for example 3.14159 becomes
                // 3.14. The colour is resolved from the unrounded value.
                row.Cells["integralValue"].Value = Math.Round(dangerEstimate.IntegralValue, 2);
                row.Cells["integralValue"].Style.BackColor = _riskLevelResolver.Resolve(dangerEstimate.IntegralValue).Color;
            }

            // Rows are ordered highest integral risk first.
            companyDangerEstimates.Sort(companyDangerEstimates.Columns["integralValue"], ListSortDirection.Descending);
        }

        private void companySearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                FilterCompanies();
            }
        }

        /// <summary>
        /// The new company exists only in the tree and has the default Id, so child and estimate
        /// buttons stay disabled until it is saved. Its name comes from the search text when that
        /// text is not blank.
        /// </summary>
        private void createCompany_Click(object sender, EventArgs e)
        {
            var newCompany = new TreeNode
            {
                Tag = new Company
                {
                    Name = string.IsNullOrWhiteSpace(companySearch.Text) ? "Новая организация" : companySearch.Text
                }
            };

            companyTree.Nodes.Add(newCompany);
            companyTree.SelectedNode = newCompany;
            Dirty = true;
            SwitchView(newCompany);
        }

        private void companyTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // While edits are unsaved, selecting another node does not rebind the panel, so the
            // pending edits stay attached to their entity.
            if (Dirty)
            {
                return;
            }

            SwitchView(e.Node);
        }

        private void addDepartment_Click(object sender, EventArgs e)
        {
            _companyCommandGroup.CreateDepartmentCommand.Execute();
        }

        private void estimate_Click(object sender, EventArgs e)
        {
            // Storing the result marks the company dirty, because the estimate exists only in
            // memory until the company is saved.
            void estimate(bool skipMinorErrors)
            {
                var estimate = _estimator.Estimate(_company, skipMinorErrors);
                Dirty = true;
                _company.RiskEstimate = estimate;
                ShowEstimate();
                RefreshButtonsAvailability();
                MessageBoxHelper.Info("Готово");
            }

            try
            {
                // Declining the replace prompt leaves the earlier estimate and the dirty state as
                // they were.
                if (_company?.RiskEstimate is not null && !MessageBoxHelper.Ask("Существует ранее выполненная оценка опасностей, заменить?"))
                {
                    return;
                }

                // The first attempt is strict. An InsufficientDataException then offers a retry
                // with minor errors skipped, while the fatal variant only shows its message.
                estimate(false);
            }
            catch (Application.Implementation.Exceptions.FatalInsufficientDataException exception)
            {
                MessageBoxHelper.Error(exception.Message);
            }
            catch (Application.Implementation.Exceptions.InsufficientDataException)
            {
                if (MessageBoxHelper.Ask("Не все данные об опасностях рабочих мест заполнены. Исключить их из расчёта и продолжить оценку?"))
                {
                    // без неполных данных может не остаться ни одной опасности: это та же нехватка данных
                    try
                    {
                        estimate(true);
                    }
                    catch (Application.Implementation.Exceptions.FatalInsufficientDataException exception)
                    {
                        MessageBoxHelper.Error(exception.Message);
                    }
                }
            }
        }

        /// <summary>
        /// An async void event handler. Any exception thrown by the command escapes to the UI
        /// thread rather than being caught here.
        /// </summary>
        private async void createReports_Click(object sender, EventArgs e)
        {
            await _companyCommandGroup.CreateReportsCommand.ExecuteAsync();
        }

        private void showStatistics_Click(object sender, EventArgs e)
        {
            // Uses the Company property, so the cached company wins over the tree selection.
            using var form = new CompanyChartsForm(_chartDataProviderFactory, Company);
            form.ShowDialog();
        }

        private void manageCommissions_Click(object sender, EventArgs e)
        {
            bool hasChanges = false;
            // The callback marks the form dirty on any change. If the dialog then closes without
            // OK, CancelCompany clears Dirty and rebuilds the tree from the repository. With OK,
            // the form stays dirty so the user can save.
            using var form = new CommissionManager(Company, () =>
            {
                hasChanges = true;
                SetDirty();
            });
            var result = form.ShowDialog();
            if (result != DialogResult.OK && hasChanges)
            {
                CancelCompany();
            }
        }

        private void InitializeDepartmentPart()
        {
        }

        /// <summary>
        /// Input and old bindings are cleared before new ones are added. The flag is set around the
        /// binding and then set to false; when called from SwitchView, its finally block restores
        /// the earlier value afterwards.
        /// </summary>
        public void ShowDepartment(Department department)
        {
            HideCompanyPanels();
            ClearInput(departmentPanel.Controls);
            ClearDataBindings(departmentPanel.Controls);

            departmentPanel.Visible = true;
            _omitCompanyChanges = true;
            _department = department;

            departmentName.DataBindings.Add(nameof(departmentName.Text), department, nameof(Department.Name));
            departmentAddress.DataBindings.Add(nameof(departmentAddress.Text), department, nameof(Department.Address));
            departmentNote.DataBindings.Add(nameof(departmentNote.Text), department, nameof(Department.Note));

            _omitCompanyChanges = false;
            // Workplaces can be added only under a department that has been saved, meaning its Id
            // is not the default.
            addWorkplace.Enabled = _department.Id != default;

            _companyView = CompanyView.Department;
        }

        private void addWorkplace_Click(object sender, EventArgs e)
        {
            _departmentCommandGroup.CreateWorkplaceCommand.Execute();
        }

        /// <summary>
        /// Walks up recursively from the node and returns the first tag of type T. Returns null
        /// when the node is null or no ancestor has such a tag.
        /// </summary>
        private T GetUpperNodeTagFromCurrent<T>(TreeNode node) where T : class
        {
            if (node?.Tag is T tag)
            {
                return tag;
            }

            return node?.Parent != null
                ? GetUpperNodeTagFromCurrent<T>(node.Parent)
                : null;
        }

        /// <summary>
        /// Makes the children of node match items by Equals. A matching child gets its text
        /// refreshed and onNodeEdit, an item without a child gets a new node and onNodeAdd, and a
        /// child whose T tag is no longer in items is removed with onNodeRemove. For example,
        /// children A and B with items B and C leave B renamed, C added and A removed. Children
        /// with tags of other types are never touched. When checkExistence is false, every item is
        /// appended without any matching.
        /// </summary>
        private void FillNode<T>(IEnumerable<T> items, TreeNode node,
            Func<T, string> getNodeName,
            Action<TreeNode> onNodeAdd,
            Action<TreeNode>? onNodeEdit = null,
            Action<TreeNode>? onNodeRemove = null,
            bool checkExistence = true)
        {
            // Items are materialised so they are enumerated only once and can be searched again in
            // the removal pass.
            var itemsArray = items.ToArray();

            foreach (var item in itemsArray)
            {
                if (checkExistence)
                {
                    TreeNode? found = null;

                    foreach (TreeNode n in node.Nodes)
                    {
                        if (n.Tag is T t && t.Equals(item))
                        {
                            n.Text = getNodeName?.Invoke(item) ?? string.Empty;
                            found = n;

                            break;
                        }
                    }

                    if (found != null)
                    {
                        onNodeEdit?.Invoke(found);

                        continue;
                    }
                }

                var childNode = new TreeNode
                {
                    Text = getNodeName?.Invoke(item),
                    Tag = item
                };

                node.Nodes.Add(childNode);
                onNodeAdd?.Invoke(childNode);
            }

            // The children are copied to an array first, because removing nodes from Nodes while
            // enumerating it would break the enumeration.
            foreach (TreeNode n in node.Nodes.Cast<TreeNode>().ToArray())
            {
                if (n?.Tag is T t)
                {
                    if (!itemsArray.Any(o => o.Equals(t)))
                    {
                        node.Nodes.Remove(n);
                        onNodeRemove?.Invoke(n);
                    }
                }
            }
        }
    }
}
