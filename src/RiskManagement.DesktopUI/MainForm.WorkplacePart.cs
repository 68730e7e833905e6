/*
 * Shows a workplace in workplacePanel and manages the checked list of dangers that can be linked
 * to it. The list merges the workplace's own dangers with the non-archived dangers of its
 * profession standard. _workplaceDangersSupportingList holds the wrapper behind each item at the
 * same index, so item checks become adds and removes on Workplace.Dangers. A tri-state checkbox
 * mirrors how many items are checked and can set all of them. The flags _omitCompanyChanges,
 * _omitWorkplaceDangerItemCheckEvent and _omitMassCheckBoxEvents stop the handlers from reacting
 * to changes the code makes itself.
 */
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.DesktopUI.Handlers;
using RiskManagement.DesktopUI.Handlers.Workplace;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm
    {
        /// <summary> Рабочее место для заполнения информации. </summary>
        public Workplace Workplace => _workplace
                                      ?? companyTree.SelectedNode!.Tag as Workplace
                                      ?? companyTree.SelectedNode.FindParent<Workplace>();

        /// <summary> Предоставляет рабочее место для отображения. </summary>
        public void ShowWorkplace(Workplace workplace)
        {
            // Old inputs and bindings are cleared before new ones are added. _omitCompanyChanges
            // covers the whole fill, so the list's ItemCheck handler ignores states set here.
            HideCompanyPanels();
            ClearInput(workplacePanel.Controls);
            ClearDataBindings(workplacePanel.Controls);

            workplacePanel.Visible = true;
            _omitCompanyChanges = true;
            _workplace = workplace;

            workplaceName.DataBindings.Add("Text", workplace, "Name");
            workplaceCode.DataBindings.Add("Text", workplace, "Code");
            workplaceClassifierCode.DataBindings.Add("Text", workplace, "ClassifierCode");
            // численность меняется и стрелками, без ухода фокуса: значение пишется при каждом изменении
            workplaceEmployeeCount.DataBindings.Add("Value", workplace, "EmployeeCount", false, DataSourceUpdateMode.OnPropertyChanged);
            workplaceEmployeeCount.Text = workplace.EmployeeCount.ToString();

            // Shown as value and description joined by a dash, or empty when the workplace has no
            // code.
            workplaceProfStandardCode.Text = workplace.ProfStandardCode == null
                ? string.Empty
                : workplace.ProfStandardCode!.Value + " - " + workplace.ProfStandardCode.Description;

            // The mass checkbox starts unchecked and disabled; when the merged list is empty,
            // ShowDangers is not called, so the checkbox stays disabled.
            checkWorkplaceDangers.Checked = false;
            checkWorkplaceDangers.Enabled = false;
            var dangers = MergeDangersForWorkplace(_workplace);
            if (dangers.Any())
            {
                ShowDangers(dangers.OrderBy(static o => o.Name).ToArray());
            }

            _omitCompanyChanges = false;
            _companyView = CompanyView.Workplace;
        }

        /// <summary>
        /// Wires the workplace panel handlers once; most of them return early while _workplace is
        /// null.
        /// </summary>
        private void InitializeWorkplacePart()
        {
            appendWorkplaceDanger.Enabled = false;

            // Mono не разбирает набранное число в Value, если перед этим текст поля заменялся тем же текстом
            workplaceEmployeeCount.Validating += (_, _) =>
            {
                // A parsed number is clamped into the control's range: with Minimum 0 and Maximum
                // 100, typing 250 sets Value to 100. Text that does not parse leaves Value
                // unchanged.
                if (decimal.TryParse(workplaceEmployeeCount.Text, out var count))
                {
                    workplaceEmployeeCount.Value = Math.Max(workplaceEmployeeCount.Minimum, Math.Min(workplaceEmployeeCount.Maximum, count));
                }
            };

            workplaceDangerSelector.AutocompleteItems = _dangersAutoCompleteSource;
            workplaceDangerSelector.ClearInputOnItemSelect = false;

            workplaceDangers.ItemCheck += (_, e) =>
            {
                if (_omitCompanyChanges || _workplace == null)
                {
                    return;
                }

                // The item index is also the index of its wrapper in the supporting list, which
                // ShowDangers fills in the same order as the items.
                var itemDangerWrapper = _workplaceDangersSupportingList[e.Index];
                // Only Unchecked and Checked touch Dangers; an Indeterminate new state, which
                // ShowDangers gives to dangers already linked, leaves it as is.
                if (e.NewValue == CheckState.Unchecked)
                {
                    // remove
                    _workplace.Dangers.Remove(itemDangerWrapper);
                }
                else if (e.NewValue == CheckState.Checked
                         && !_workplace.Dangers.Any(p => p.Id == itemDangerWrapper.Id))
                {
                    // add
                    var danger = _dangerRepository.GetAsync(itemDangerWrapper.Id).GetAwaiter().GetResult();
                    // The danger was loaded by blocking on GetAsync inside the event and is mapped
                    // here into a new wrapper.
                    var dangerWrapper = _mapper.Map<DangerWrapper>(danger);
                    // The fresh wrapper replaces the supporting entry at the same index. This
                    // keeps it aligned with the item and pointing at the object added to Dangers,
                    // so a later uncheck removes that same object.
                    _workplaceDangersSupportingList.RemoveAt(e.Index);
                    _workplaceDangersSupportingList.Insert(e.Index, dangerWrapper);
                    _workplace.Dangers.Add(dangerWrapper);
                }

                // Skipped during bulk changes, which refresh the checkbox once at the end.
                // ItemCheck fires before the item's state changes, so CheckedItems still has the
                // old count here; MouseUp and KeyUp refresh again afterwards.
                if (!_omitWorkplaceDangerItemCheckEvent)
                {
                    RefreshMassCheckBox(workplaceDangers, checkWorkplaceDangers);
                }
            };

            workplaceDangers.MouseUp += (_, _) => RefreshMassCheckBox(workplaceDangers, checkWorkplaceDangers);
            workplaceDangers.KeyUp += (_, _) => RefreshMassCheckBox(workplaceDangers, checkWorkplaceDangers);

            checkWorkplaceDangers.CheckedChanged += (_, _) =>
            {
                // Ignored when RefreshMassCheckBox sets the state or while the panel is filled, so
                // only a user click applies its state to every item.
                if (_omitMassCheckBoxEvents || _omitCompanyChanges)
                {
                    return;
                }

                // Per-item refreshes of the mass checkbox are suppressed during the loop, since
                // its own state is the one being applied.
                _omitWorkplaceDangerItemCheckEvent = true;
                for (int i = 0, count = workplaceDangers.Items.Count; i < count; i++)
                {
                    workplaceDangers.SetItemChecked(i, checkWorkplaceDangers.Checked);
                }

                _omitWorkplaceDangerItemCheckEvent = false;
            };

            workplaceProfStandardCodeSearch.OnItemSelected += (_, e) =>
            {
                if (_workplace == null)
                {
                    return;
                }

                // Text that parses as a code is looked up by its parsed value; otherwise the whole
                // text is compared with Value. Either lookup may yield null.
                var profStandardCodeInfo = ProfStandardCode.FromString(e);
                var profStandardCode = profStandardCodeInfo == null
                    ? _profStandardRepository.Get(p => p.Value == e)
                    : _profStandardRepository.Get(p => p.Value == profStandardCodeInfo.Value.value);
                // A workplace without a code takes the new one and is renamed from it. An existing
                // code is replaced only when the Id differs and the user confirms.
                if (_workplace.ProfStandardCode == null)
                {
                    _workplace.ProfStandardCode = profStandardCode;
                    FillWorkplaceByProfstandard(profStandardCode);
                }
                else
                {
                    if (_workplace.ProfStandardCode.Id != profStandardCode?.Id
                        && MessageBoxHelper.Ask("Заменить код профстандарта для рабочего места?"))
                    {
                        _workplace.ProfStandardCode = profStandardCode;
                        FillWorkplaceByProfstandard(profStandardCode);
                    }
                }

                // Redrawn in every case, so the bindings, the code label and the merged dangers
                // reflect the current code.
                ShowWorkplace(_workplace);
            };

            workplaceDangerSelector.OnItemSelected += (_, args) =>
            {
                // The text is parsed back into a danger, and the first non-archived suggestion for
                // its value is used. Appending is enabled only when the workplace does not link it
                // already; a null _workplace makes the comparison null != true, which also enables
                // the button.
                var textDangerInfo = Danger.FromString(args);
                var selectedDanger = textDangerInfo == null
                    ? null
                    : _dangerRepository.Suggest(textDangerInfo.Value.value, o => !o.IsArchived).FirstOrDefault();
                if (selectedDanger == null)
                {
                    return;
                }
                appendWorkplaceDanger.Enabled = _workplace?.Dangers.Any(o => o.Id == selectedDanger.Id) != true;
            };
            appendWorkplaceDanger.Click += (_, _) =>
            {
                // The flag is set before try and reset in finally, so every early return restores
                // it.
                _omitWorkplaceDangerItemCheckEvent = true;
                try
                {
                    var textDangerInfo = Danger.FromString(workplaceDangerSelector.Text);
                    if (textDangerInfo == null)
                    {
                        return;
                    }
                    var selectedDanger = _dangerRepository.Suggest(textDangerInfo?.value, o => !o.IsArchived).FirstOrDefault();
                    if (selectedDanger == null || _workplace == null)
                    {
                        return;
                    }

                    var selectedDangerWrapper = _mapper.Map<DangerWrapper>(selectedDanger);
                    // The new wrapper is shown before it is added to Dangers, so ShowDangers lists
                    // it as unlinked and Unchecked rather than as linked earlier.
                    var workplaceDangers = new List<DangerWrapper>(MergeDangersForWorkplace(_workplace)) { selectedDangerWrapper };
                    ShowDangers(workplaceDangers);
                    _workplace.Dangers.Add(selectedDangerWrapper);
                    int selectedDangerIndex = 0;
                    // Its index in the supporting list, which follows the displayed order, is
                    // found by Id, and the item is then checked and selected. The check raises
                    // ItemCheck, which skips adding because Dangers already holds that Id.
                    foreach (var item in _workplaceDangersSupportingList)
                    {
                        if (item.Id == selectedDanger.Id)
                        {
                            this.workplaceDangers.SetItemChecked(selectedDangerIndex, true);
                            this.workplaceDangers.SetSelected(selectedDangerIndex, true);
                            break;
                        }

                        selectedDangerIndex++;
                    }
                    workplaceDangerSelector.Text = string.Empty;
                    appendWorkplaceDanger.Enabled = false;
                }
                finally
                {
                    _omitWorkplaceDangerItemCheckEvent = false;
                }
            };
        }

        /// <summary>
        /// Maps the checked count to the tri-state box: 2 of 5 gives Indeterminate, 0 gives
        /// Unchecked and 5 of 5 gives Checked; CheckedItems also counts Indeterminate items. An
        /// empty list gives Unchecked and disables the box. The flag keeps the box's CheckedChanged
        /// handler from pushing the new state onto the items.
        /// </summary>
        private void RefreshMassCheckBox(CheckedListBox listBox, CheckBox checkBox)
        {
            _omitMassCheckBoxEvents = true;
            var checkedCount = listBox.CheckedItems.Count;
            var totalCount = listBox.Items.Count;
            if (0 < checkedCount && checkedCount < totalCount)
            {
                checkBox.CheckState = CheckState.Indeterminate;
            }
            else if (checkedCount == 0)
            {
                checkBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                checkBox.CheckState = CheckState.Checked;
            }
            _omitMassCheckBoxEvents = false;
            checkBox.Enabled = totalCount > 0;
        }

        private void ShowDangers(IReadOnlyCollection<DangerWrapper>? dangers)
        {
            _workplaceDangersSupportingList.Clear();
            workplaceDangers.Items.Clear();

            // Both lists are cleared first, so empty input or a null _workplace leaves the list
            // empty.
            if (dangers?.Any() != true || _workplace == null)
            {
                return;
            }

            var listNumberIncrement = 0;
            _omitWorkplaceDangerItemCheckEvent = true;
            foreach (var danger in dangers.OrderBy(static o => o.Name))
            {
                // When the workplace already links a danger with this Id, its own wrapper is used,
                // shown with a suffix and set to Indeterminate, so edits reach the object in
                // Dangers; other dangers start Unchecked. The counter follows Items.Add, so each
                // state lands on the item just added.
                var linkedDanger = _workplace.Dangers.FirstOrDefault(o => o.Id == danger.Id);
                workplaceDangers.Items.Add($"{linkedDanger ?? danger}{(linkedDanger != null ? " (связана ранее)" : string.Empty)}");
                _workplaceDangersSupportingList.Add(linkedDanger ?? danger);
                workplaceDangers.SetItemCheckState(listNumberIncrement++, linkedDanger != null ? CheckState.Indeterminate : CheckState.Unchecked);
            }

            _omitWorkplaceDangerItemCheckEvent = false;
            RefreshMassCheckBox(workplaceDangers, checkWorkplaceDangers);
        }

        /// <summary> Опасности рабочего места вместе с действующими опасностями его профстандарта, без повторов. </summary>
        private IReadOnlyCollection<DangerWrapper> MergeDangersForWorkplace(Workplace workplace)
        {
            // Dangers of the workplace's code are fetched by its value, and archived ones are
            // dropped; a missing standard contributes none.
            var profStandardDangers = workplace.ProfStandardCode == null
                ? Array.Empty<DangerWrapper>()
                : (_profStandardRepository.Get(workplace.ProfStandardCode.Value)?.Dangers ?? Array.Empty<Danger>())
                    .Where(static o => !o.IsArchived)
                    .Select(o => _mapper.Map<DangerWrapper>(o));

            // The workplace's own dangers come first, so grouping by Id keeps their wrappers: own
            // {A, B} with standard {B, C} gives A, the workplace's own B, and C.
            return workplace.Dangers.Concat(profStandardDangers)
                .GroupBy(static o => o.Id)
                .Select(static o => o.First())
                .ToArray();
        }

        /// <summary>
        /// Copies the code's description into the workplace name and its value into ClassifierCode;
        /// does nothing for a null code or workplace.
        /// </summary>
        private void FillWorkplaceByProfstandard(ProfStandardCode? selectedProfStandardCode)
        {
            if (selectedProfStandardCode == null || _workplace == null)
            {
                return;
            }
            _workplace.Name = selectedProfStandardCode.Description;
            _workplace.ClassifierCode = selectedProfStandardCode.Value;
        }
    }
}
