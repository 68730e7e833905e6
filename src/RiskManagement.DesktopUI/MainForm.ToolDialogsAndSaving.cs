/*
 * Hosts the modal tool dialogs that this form opens for its provider interfaces, and handles
 * saving, change tracking, input clearing and validation display for the editor. SaveAsync
 * validates the current mode's input and marks errors through HighlightValidationErrors. It then
 * runs the mode's save off the UI thread, refreshes autocomplete sources after a company save, and
 * clears Dirty only on success. AssignChangeHandlers hooks edit events to a callback, and
 * FormClosing asks before discarding changes while Dirty is set.
 */
using RiskManagement.Application.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Dialogs.Tools;
using RiskManagement.DesktopUI.Dialogs.Tools.Company;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using TreeNode = System.Windows.Forms.TreeNode;
using Newtonsoft.Json;
using static Newtonsoft.Json.Formatting;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm : Form, IUiProvider, IRepositoryProvider, IInfrastructureProvider, IGlobalProfStandardProvider
    {
        #region IGlobalProfStandardProvider

        /// <summary>
        /// The dialog is shown modally and disposed by the using declaration after the result is
        /// read; the edited standard is returned only on OK, otherwise null.
        /// </summary>
        public ProfStandardCode AssignDangersBySample(ISimpleDirectoryRepository<ProfStandardCode> repository, ProfStandardCode globalProfStandardCode)
        {
            using var form = new AssignDangersBySampleForm(repository, globalProfStandardCode);
            return form.ShowDialog() == DialogResult.OK ? form.ProfStandard : null;
        }

        public ProfStandardCode CreateProfStandardBySample(IExtendedDirectoryRepository<ProfStandardCode> repository)
        {
            using var form = new CreateProfStandardBySample(repository);
            // Null comes back both when the dialog is cancelled and when it closes with OK but
            // holds no standard.
            return form.ShowDialog() == DialogResult.OK && form.ProfStandard is not null ? form.ProfStandard : null;
        }

        #endregion

        #region IUiProvider

        /// <summary>
        /// This form is passed for two constructor parameters. The form's Measures are returned
        /// whatever button closed the dialog, unlike the other tool dialogs here.
        /// </summary>
        public IReadOnlyCollection<MeasureWrapper> MeasureParametersBatchAssign(
            IReadOnlyCollection<MeasureWrapper> uniqueMeasures, Func<IReadOnlyCollection<MeasureWrapper>, Task> handleApply)
        {
            using var form = new MeasureParametersBatchAssignForm(this, this, uniqueMeasures, handleApply);
            form.ShowDialog();
            return form.Measures;
        }

        public IReadOnlyCollection<Danger> DangersBatchAssign(
            ISearchableRepository<Danger> dangerRepository, IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository)
        {
            using var form = new DangersBatchAssignForm(dangerRepository, profStandardRepository);
            // An empty array, not null, is returned on cancel or an empty selection, so callers
            // can enumerate the result without a null check.
            return form.ShowDialog() == DialogResult.OK && form.Dangers.Any() ? form.Dangers : Array.Empty<Danger>();
        }

        public IReadOnlyCollection<ProfStandardCode> DangersBatchUnlink(IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository)
        {
            using var form = new DangersBatchUnlinkForm(profStandardRepository);
            return form.ShowDialog() == DialogResult.OK && form.ProfStandards.Any() ? form.ProfStandards : Array.Empty<ProfStandardCode>();
        }

        #endregion

        public void SwitchToFirstTreeNode()
        {
            // When the tree has no nodes, the view is left unchanged.
            var firstNode = GetFirstTreeNodeOrDefault();
            if (firstNode is not null)
                SwitchView(firstNode);
        }

        private string GetVersionString()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // Gives all four version parts, e.g. 1.2.3.4.
            return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
        }

        private async Task SaveAsync()
        {
            // The mode is read once, so validation, save and refresh all follow the same branch
            // even if IsDirectoryMode changes across the awaits.
            var isDirectoryMode = IsDirectoryMode;
            // A true result means at least one error; the save stops before the form is set busy.
            if (HighlightValidationErrors(isDirectoryMode ? ValidateDirectoryInput() : ValidateCompanyInput()))
                return;

            // The saves return true on success, so wasError is true when the chosen save returned
            // false.
            SetBusy(true);

            // SaveDirectoryAsync/SaveCompanyAsync сами журналируют и показывают ошибку сохранения
            var wasError = !await Task.Run(() =>
                isDirectoryMode ? SaveDirectoryAsync() : SaveCompanyAsync());

            // Autocomplete sources are refreshed only after a successful company save.
            if (!wasError && !isDirectoryMode)
            {
                await RefreshCompaniesAutocompleteSourcesAsync();
                await RefreshDirectoryAutocompleteSourcesAsync();
            }

            if (!wasError)
                Dirty = false;

            // Busy is cleared after failures too. Dirty stays set after a failure, so closing the
            // form still prompts.
            SetBusy(false);

            if (!wasError)
                Info("Готово");
        }

        /// <summary>
        /// Recurses into child controls. DirectoryItemGroup and SimpleAutocompleteTextBox are
        /// skipped along with everything inside them, because continue comes before the recursion.
        /// Each call adds new handlers, so calling it twice on the same controls fires the callback
        /// twice. A null callback makes the handlers do nothing.
        /// </summary>
        private void AssignChangeHandlers(Control.ControlCollection controls, Action onDirtyChanged = null)
        {
            foreach (var control in controls)
            {
                if (control is DirectoryItemGroup or SimpleAutocompleteTextBox)
                    continue;

                // Only text boxes with autocomplete switched off count as edits.
                if (control is TextBox {AutoCompleteMode: AutoCompleteMode.None} t)
                    t.TextChanged += (_, _) => onDirtyChanged?.Invoke();

                if (control is CheckedListBox c)
                    c.ItemCheck += (_, _) => onDirtyChanged?.Invoke();

                if (control is Control {Controls: { Count: > 0 } innerControls} cc)
                    AssignChangeHandlers(cc.Controls, onDirtyChanged);
            }
        }

        private void ClearInput(Control.ControlCollection controls = null)
        {
            // With no argument, clearing starts at dangerPanel; the recursive calls always pass a
            // collection.
            if (controls is null)
            {
                ClearInput(dangerPanel.Controls);
                return;
            }

            foreach (var control in controls)
            {
                if (control is TextBox txt)
                    txt.Text = string.Empty;

                // This also matches CheckedListBox, which derives from ListBox.
                if (control is ListBox l)
                    l.Items.Clear();

                if (control is Control {Controls: { Count: > 0 } innerControls} cc)
                    ClearInput(cc.Controls);
            }
        }

        /// <summary>
        /// Only the given controls are cleared; their children keep their bindings.
        /// </summary>
        private void ClearDataBindings(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                // под Mono очищенная привязка по-прежнему пишет в свой объект при проверке поля
                foreach (Binding binding in control.DataBindings)
                    binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                // The update mode is set to Never before Clear, so a binding that is still
                // referenced elsewhere stops writing back.
                control.DataBindings.Clear();
            }
        }

        private bool HighlightValidationErrors(IReadOnlyCollection<(string error, Control control)> validationResult)
        {
            // Earlier marks are cleared first, so fields that are now valid lose their icons. The
            // method returns true when any error was set.
            errorProvider.Clear();
            foreach (var ctrlError in validationResult)
            {
                errorProvider.SetError(ctrlError.control, ctrlError.error);
                errorProvider.SetIconAlignment(ctrlError.control, ErrorIconAlignment.MiddleLeft);
            }

            return validationResult.Any();
        }

        #region Events

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled only when there are unsaved changes and the user declines to
            // discard them.
            if (Dirty && !MessageBoxHelper.Ask("Закрыть без сохранения?"))
                e.Cancel = true;
        }

        private async void save_Click(object sender, EventArgs e)
        {
            await SaveAsync();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            // Cancel reverts whichever editor is active.
            if (IsDirectoryMode)
            {
                CancelDirectory();
                return;
            }

            CancelCompany();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }
    }
}
