/*
 * Shows one danger linked to a workplace in workplaceDangerPanel and wires seven directory input
 * handlers that edit its consequences, exposures, factors, sources, estimate objects, frequency
 * and measures. All handlers read the current danger through the same getter over
 * _workplaceDanger. They report edits through one shared callback, which marks the form dirty and
 * forwards the change to the danger change handler and the company change handler.
 * ShowWorkplaceDanger sets _workplaceDanger and then asks each handler to refresh its items.
 */
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.DesktopUI.Handlers.Workplace;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.DesktopUI.Handlers;
using RiskManagement.Entities.Interfaces;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm
    {
        /// <summary> Опасность на рабочем месте для заполнения информации. </summary>
        public DangerWrapper? WorkplaceDanger => _workplaceDanger ??
                                                 companyTree.SelectedNode?.Tag as DangerWrapper;

        /// <summary>
        /// Must run before ShowWorkplaceDanger, which iterates _workplaceInputHandlers.
        /// </summary>
        private void InitializeWorkplaceDangersPart()
        {
            Action<IDirectoryItem, DirectoryItemChangeType> dangerItemChangeHandler = (item, changeType) =>
            {
                // The form is marked dirty on every change, even when no company or danger is
                // current and nothing else is forwarded.
                Dirty = true;
                if (_company == null || _workplaceDanger == null)
                {
                    return;
                }

                // The danger handler gets a callback that redraws the panel for the same danger;
                // the company handler then receives the same change.
                _workplaceDangerChangeHandler.Handle(_workplaceDanger, item, changeType,
                    () => ShowWorkplaceDanger(_workplaceDanger));

                _companyDirectoryItemChangeHandler.Handle(_company, item, changeType);
            };

            // Each handler gets a getter lambda instead of the danger itself, so it sees whichever
            // danger is current at the moment it runs.
            _workplaceInputHandlers = new IDirectoryInputHandler[]
            {
                new ConsequencesInputHandler(
                    _consequenceRepository,
                    workplaceDangerConsequencesInput,
                    _consequencesAutoCompleteSource,
                    () => _workplaceDanger,
                    dangerItemChangeHandler,
                    _mapper),

                new ExposureInputHandler(
                    _exposureRepository,
                    workplaceDangerExposureInput,
                    _exposuresAutoCompleteSource,
                    () => _workplaceDanger,
                    dangerItemChangeHandler,
                    _mapper),

                new DangerFactorsInputHandler(
                    _dangerFactorRepository,
                    workplaceDangerFactorsInput,
                    _dangerFactorsAutoCompleteSource,
                    () => _workplaceDanger,
                    dangerItemChangeHandler,
                    _mapper),

                new DangerSourcesInputHandler(
                    _dangerSourceRepository,
                    workplaceDangerSourcesInput,
                    _dangerSourcesAutoCompleteSource,
                    () => _workplaceDanger,
                    dangerItemChangeHandler,
                    _mapper),

                new EstimateObjectsInputHandler(
                    _estimateObjectRepository,
                    workplaceEstimationObjectsInput,
                    _estimateObjectsAutoCompleteSource,
                    () => _workplaceDanger,
                    dangerItemChangeHandler,
                    _mapper),

                new FrequencyInputHandler(
                    _frequencyRepository,
                    workplaceFrequencyInput,
                    _frequenciesAutoCompleteSource,
                    () => _workplaceDanger,
                    dangerItemChangeHandler,
                    _mapper),

                new MeasuresInputHandler(
                    this,
                    _measureRepository,
                    workplaceMeasuresInput,
                    _measuresAutoCompleteSource,
                    () => _workplaceDanger,
                    dangerItemChangeHandler,
                    _mapper),
            };
        }
        /// <summary> Предоставляет опасность для отображения. </summary>
        public void ShowWorkplaceDanger(DangerWrapper danger)
        {
            HideCompanyPanels();

            workplaceDangerPanel.Visible = true;
            // _omitCompanyChanges stays true while the panel is filled, so handlers that check it
            // ignore change events raised by this setup.
            _omitCompanyChanges = true;
            _workplaceDanger = danger;
            ClearInput(workplaceDangerPanel.Controls);
            // Old bindings are removed first. WinForms rejects a second binding to the same
            // control property, so the Name binding below would throw on a repeated call.
            ClearDataBindings(workplaceDangerPanel.Controls);

            // _workplaceDanger is assigned before this loop because the handlers read it through
            // their getters.
            foreach (var inputHandler in _workplaceInputHandlers)
            {
                inputHandler.RefreshInputItems();
            }

            workplaceDangerName.DataBindings.Add("Text", danger, "Name");

            _omitCompanyChanges = false;
            _companyView = CompanyView.Danger;
        }
    }
}
