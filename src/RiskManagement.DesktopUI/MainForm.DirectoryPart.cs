/*
 * Runs the danger-directory tab of the main form: loading a danger into the edit panel, routing
 * edits of its linked items, tracking unsaved changes, and archiving, restoring, saving or
 * reverting dangers. InitializeDirectoriesPartAsync must run first, because it builds the input
 * handlers, context menu and event wiring that the other methods use. Selecting a danger calls
 * ShowDanger, which binds it and refreshes every handler. Each edit goes through a handler
 * callback to _dangerChangeHandler, then DangerItemsChanged sets Dirty. While Dirty is set, the
 * list is locked until SaveDirectoryAsync or CancelDirectory. The shared _omitDirectoryChanges
 * flag stops Dirty from being set outside directory mode or while the panel is filled from code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Awesome.Net.WritableOptions;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using RiskManagement.Application.Implementation.Enums;
using RiskManagement.Application.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Abstractions;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.DesktopUI.Handlers.Directories;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.Interfaces;
using RiskManagement.Reporting.Interfaces;

namespace RiskManagement.DesktopUI
{
    public partial class MainForm : Form, IUiProvider, IRepositoryProvider, IInfrastructureProvider, IGlobalProfStandardProvider
    {
        private async Task InitializeDirectoriesPartAsync()
        {
            // Starts suppressed when another tab is active, so edits made outside directory mode
            // never mark the form dirty. The tab handler at the end of initialization keeps this
            // flag in step with tab switches.
            _omitDirectoryChanges = !IsDirectoryMode;

            // The handlers and the global prof standard box receive these same collection
            // instances. Whatever fills them later is therefore seen by those inputs without
            // rebuilding them.
            _dangersAutoCompleteSource = new AutoCompleteStringCollection();
            _profStandardCodesAutoCompleteSource = new AutoCompleteStringCollection();
            _dangerFactorsAutoCompleteSource = new AutoCompleteStringCollection();
            _dangerSourcesAutoCompleteSource = new AutoCompleteStringCollection();
            _consequencesAutoCompleteSource = new AutoCompleteStringCollection();
            _exposuresAutoCompleteSource = new AutoCompleteStringCollection();
            _frequenciesAutoCompleteSource = new AutoCompleteStringCollection();
            _estimateObjectsAutoCompleteSource = new AutoCompleteStringCollection();
            _measuresAutoCompleteSource = new AutoCompleteStringCollection();

            // The method is async and can resume off the UI thread, so control setup is marshalled
            // to the form's thread.
            Invoke(()=> {
                dropGlobalProfStandard.Enabled = false;
                globalProfStandard.ClearInputOnItemSelect = false;
                globalProfStandard.AutocompleteItems = _profStandardCodesAutoCompleteSource;
                globalProfStandard.OnItemSelected += (_, args) => {
                    // Text that cannot be parsed into a code gives null and is ignored; a parsed
                    // code is looked up in the repository before it becomes the global one.
                    var code = ProfStandardCode.FromString(args)?.value;

                    if (code != null)
                    {
                        SetGlobalProfStandardCode(_profStandardRepository.Get(code));
                    }
                };
                // Passing null clears the global prof standard.
                dropGlobalProfStandard.Click += (_, _) => SetGlobalProfStandardCode(null);

                // There is one handler per kind of danger item. Each reads the danger through a
                // getter rather than a captured value, so it always works on whichever danger is
                // shown at call time. Every change callback forwards to _dangerChangeHandler with
                // a redisplay action, then raises DangerItemsChanged, which marks the form dirty.
                _directoryInputHandlers = new IDirectoryInputHandler[]
                {
                    new ProfStandardCodeInputHandler(
                        _profStandardRepository,
                        dangerProfStandardCodeInput, 
                        _profStandardCodesAutoCompleteSource,
                        () => _danger,
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);

                            // The cast relies on this handler only reporting ProfStandardCode
                            // items.
                            var profStandardCode = (ProfStandardCode)item;

                            // The question is asked only on deletion, and only when workplaces
                            // linked through this prof standard exist.
                            if (changeType == DirectoryItemChangeType.Delete && _directoryChangeService.HasLinkedWorkplaces(_danger, profStandardCode))
                            {
                                if (MessageBoxHelper.Ask("Удалить также связь с опасностью для рабочих мест организаций, которые связаны с данным профстандартом?"))
                                {
                                    // The unlink is only tracked here. It takes effect when
                                    // SaveDirectoryAsync commits the same change service after
                                    // saving the danger.
                                    _directoryChangeService.TrackProfStandardUnlink(_danger, profStandardCode);
                                }
                            }
                        }),

                    new FrequencyInputHandler(
                        _frequencyRepository, 
                        dangerFrequencyInput, 
                        _frequenciesAutoCompleteSource,
                        () => _danger, 
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);
                        }),

                    new ExposureInputHandler(
                        _exposureRepository, 
                        dangerExposuresInput, 
                        _exposuresAutoCompleteSource,
                        () => _danger, 
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);
                        }),

                    new ConsequencesInputHandler(
                        _consequenceRepository, 
                        dangerConsequencesInput, 
                        _consequencesAutoCompleteSource,
                        () => _danger,
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);
                        }),

                    new DangerSourcesInputHandler(
                        _dangerSourceRepository, 
                        dangerSourcesInput,
                        _dangerSourcesAutoCompleteSource,
                        () => _danger, 
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);
                        }),
                    new EstimateObjectsInputHandler(
                        _estimateObjectRepository,
                        dangerEstimationObjectsInput,
                        _estimateObjectsAutoCompleteSource,
                        () => _danger,
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);
                        }),
                    new MeasuresInputHandler(
                        this,
                        _measureRepository,
                        dangerMeasuresInput, 
                        _measuresAutoCompleteSource,
                        () => _danger,
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);
                        }),
                    new DangerFactorsInputHandler(
                        _dangerFactorRepository,
                        dangerFactorsInput,
                        _dangerFactorsAutoCompleteSource,
                        () => _danger,
                        (item, changeType) =>
                        {
                            _dangerChangeHandler.Handle(_danger, item, changeType, () => ShowDanger(_danger));
                            DangerItemsChanged?.Invoke(this, EventArgs.Empty);
                        })
                    
                };
            });

            await RefreshDirectoryAutocompleteSourcesAsync();
            
            Invoke(()=>
            {
                FilterDangers();
                // The panel starts disabled with no danger loaded.
                ShowDanger(null);
                PrepareDangersMenu();
                // Any edit to a control inside the danger panel marks the form dirty, unless
                // suppression is active. ShowDanger turns suppression on while it fills the panel,
                // so that loading does not count as an edit.
                AssignChangeHandlers(dangerPanel.Controls, () =>
                {
                    if (_omitDirectoryChanges)
                    {
                        return;
                    }

                    Dirty = true;

                });

                // With unsaved changes, the list, search, create button and companies panel are
                // disabled, so the user cannot switch dangers before saving or cancelling.
                DirtyChanged += (_, flag) =>
                {
                    if (_omitDirectoryChanges)
                    {
                        return;
                    }

                    dangerList.Enabled = !flag;
                    dangerSearch.Enabled = !flag;
                    createDanger.Enabled = !flag;
                    companiesTableLayoutPanel.Enabled = !flag;
                };

                DangerItemsChanged += (_, _) =>
                {
                    if (_omitDirectoryChanges)
                    {
                        return;
                    }

                    Dirty = true;
                };
                // SaveDirectoryAsync raises DirectoriesUpdated after a successful save, which
                // reloads the autocomplete sources so newly created items become suggestions.
                DirectoriesUpdated += async (_, _) => await RefreshDirectoryAutocompleteSourcesAsync();

                tab.SelectedIndexChanged += (_, _) => _omitDirectoryChanges = !IsDirectoryMode;
            });
        }

        /// <summary>
        /// Clearing the items first lets this method run again without adding duplicate menu
        /// entries.
        /// </summary>
        private void PrepareDangersMenu()
        {
            var toggleArchivedDangersDisplayMenuItem = new ToolStripMenuItem();
            var archiveDangersMenuItem = new ToolStripMenuItem
            {
                Text = "Архивировать выбранные элементы",
                Image = Properties.Resources.archive
            };
            var restoreArchivedDangersMenuItem = new ToolStripMenuItem
            {
                Text = "Восстановить выбранные элементы",
                Image = Properties.Resources.restore
            };

            toggleArchivedDangersDisplayMenuItem.Click += (_, _) => ToggleArchivedDangersDisplay();
            archiveDangersMenuItem.Click += async (_, _) => await ArchiveDangersAsync();
            restoreArchivedDangersMenuItem.Click += async (_, _) => await RestoreArchivedDangersAsync();

            dangersContextMenu.Items.Clear();
            dangersContextMenu.Items.Add(toggleArchivedDangersDisplayMenuItem);
            dangersContextMenu.Items.Add(archiveDangersMenuItem);
            dangersContextMenu.Items.Add(restoreArchivedDangersMenuItem);
            // The menu is rebuilt from the current selection each time it opens. If the selection
            // mixes archived and active dangers, archive and restore are both enabled. If nothing
            // is selected, both are disabled.
            dangersContextMenu.Opened += (_, _) =>
            {
                var selectedDangers = dangerList.SelectedItems.Select<Danger>().ToList();

                if (_showArchivedDangers)
                {
                    toggleArchivedDangersDisplayMenuItem.Text = "Скрыть архивные элементы";
                    toggleArchivedDangersDisplayMenuItem.Image = Properties.Resources.hide;
                }
                else
                {
                    toggleArchivedDangersDisplayMenuItem.Text = "Показать архивные элементы";
                    toggleArchivedDangersDisplayMenuItem.Image = Properties.Resources.show;
                }

                archiveDangersMenuItem.Enabled = selectedDangers.Any(danger => !danger.IsArchived);
                restoreArchivedDangersMenuItem.Enabled = selectedDangers.Any(danger => danger.IsArchived);
            };
        }

        private async Task RestoreArchivedDangersAsync()
        {
            // The selection is copied before the background work starts, so the loop does not
            // touch the ListBox collection off the UI thread.
            var dangers = new List<Danger>(dangerList.SelectedItems.Select<Danger>());

            SetBusy(true);

            try
            {
                // Dangers are saved one by one. If one save throws, the loop stops: earlier
                // dangers are already restored in storage, and the rest are not.
                await Task.Run(async () =>
                {
                    foreach (var danger in dangers)
                    {
                        // The flag changes on the in-memory object before the save. After a
                        // failure the repository is invalidated, so the list is rebuilt from
                        // stored state rather than from these partly changed objects.
                        danger.IsArchived = false;

                        await _dangerRepository.SaveAsync(danger);
                    }
                });
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Exception while restoring dangers");
                // в списке - сохраненное состояние
                _dangerRepository.Invalidate();
                MessageBoxHelper.Error("Произошла ошибка сохранения данных");
            }

            // The list is refiltered whether or not the save succeeded, so it shows the new or
            // restored state.
            FilterDangers();
            SetBusy(false);
        }

        private void ToggleArchivedDangersDisplay()
        {
            _showArchivedDangers = !_showArchivedDangers;
            
            // Only the filter changes here; no danger is modified.
            FilterDangers();
        }

        private async Task ArchiveDangersAsync()
        {
            // Archived dangers drop out of the list unless archived display is switched on, so the
            // user confirms first.
            if (!MessageBoxHelper.Ask("Выбранные опасности перестанут отображаться в общем перечне. Продолжить?"))
            {
                return;    
            }

            // The selection is copied before the background work for the same reason as in
            // RestoreArchivedDangersAsync.
            var dangers = new List<Danger>(dangerList.SelectedItems.Select<Danger>());

            SetBusy(true);

            try
            {
                // The failure behaviour matches the restore path: the dangers saved before the
                // exception stay archived in storage.
                await Task.Run(async () =>
                {
                    foreach (var danger in dangers)
                    {
                        danger.IsArchived = true;

                        await _dangerRepository.SaveAsync(danger);
                    }
                });
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Exception while archiving dangers");
                // в списке - сохраненное состояние
                _dangerRepository.Invalidate();
                MessageBoxHelper.Error("Произошла ошибка сохранения данных");
            }

            FilterDangers();
            SetBusy(false);
        }

        private void ShowDanger(Danger danger)
        {
            // The caller's suppression state is remembered and restored in finally, including on
            // the early return for null.
            var omit = _omitDirectoryChanges;
            
            try
            {
                // Dirty is reset before suppression is turned on. The DirtyChanged handler
                // therefore still runs under the caller's flag, and in directory mode it unlocks
                // the list again.
                Dirty = false;
                _omitDirectoryChanges = true;
                
                dangerPanel.Enabled = danger != null;
                ClearInput();
                ClearDataBindings(dangerPanel.Controls);

                // On null, only the panel is disabled and cleared; _danger keeps its previous
                // value.
                if (danger == null)
                {
                    return;
                }

                _danger = danger;

                dangerName.DataBindings.Add(nameof(dangerName.Text), _danger, nameof(Danger.Name));
                // категория сохраняется только у новой опасности (DangerRepository.SaveAsync обновляет имя и архивность)
                dangerCategory.DataBindings.Add(nameof(dangerCategory.Text), _danger, nameof(Danger.Category));
                // Only a new danger, whose Id is still default, has an editable category.
                dangerCategory.ReadOnly = _danger.Id != default;

                // The handlers read _danger through their getters, so each refresh shows the newly
                // assigned danger's items.
                foreach (var item in _directoryInputHandlers)
                {
                    item.RefreshInputItems();
                }
                
                // If a global prof standard is chosen, it is added to the shown danger when
                // missing. Suppression is lifted just for the add, so the change callback marks
                // the form dirty. For example, with global code X active, opening a danger without
                // X adds X, makes the input blink, and locks the list until the user saves or
                // cancels.
                if (_globalProfStandardCode != null)
                {
                    var handler =
                        _directoryInputHandlers.FirstOrDefault(o => o.CanHandle<ProfStandardCode>());

                    _omitDirectoryChanges = false;
                    if (handler?.AddItemIfNone(_globalProfStandardCode) == true)
                    {
                        handler.Input.Blink();
                    }
                    _omitDirectoryChanges = true;
                }
            }
            finally
            {
                _omitDirectoryChanges = omit;
            }
        }
        
        /// <summary>
        /// Only the danger name is checked. An empty result means the input is valid; each entry
        /// pairs a message with the control to point at.
        /// </summary>
        private IReadOnlyCollection<(string error, Control control)> ValidateDirectoryInput()
        {
            var res = new List<(string error, Control control)>();
            
            if (string.IsNullOrWhiteSpace(dangerName.Text))
            {
                res.Add((VALIDATION_MSG_DEFAULT, dangerName));
            }

            return res;
        }

        private async Task<bool> SaveDirectoryAsync()
        {
            try
            {
                // The danger is saved before tracked changes are committed. If the save throws,
                // nothing is committed; if the commit throws, the danger is already saved.
                await _dangerRepository.SaveAsync(_danger);
                await _directoryChangeService.CommitAsync();
                
                // This method may run off the UI thread, so the event and refilter are marshalled.
                // The event also reloads the autocomplete sources.
                Invoke(() =>
                {
                    DirectoriesUpdated?.Invoke(this, EventArgs.Empty);
                    
                    FilterDangers();
                });
                // Dirty is not reset here; the result only tells the caller whether both steps
                // succeeded.
                return true;
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Exception while saving danger {_danger.Id}");
                
                Invoke(()=> MessageBoxHelper.Error("Произошла ошибка сохранения данных"));
                return false;
            }
        }

        private void CancelDirectory()
        {
            // Invalidation drops cached state, so the following read returns the stored version of
            // the danger and discards edits that data binding already wrote into the object.
            if (_danger != null)
            {
                var i = 0;
                
                _dangerRepository.Invalidate();

                // The stored copy replaces the list entry at the same index and is reselected. i
                // counts positions and only advances when no replacement was made.
                foreach (var item in dangerList.Items)
                {
                    if ((item as Danger)?.Id == _danger.Id)
                    {
                        // This call blocks the UI thread until the repository read completes.
                        var danger = _dangerRepository.GetAsync(_danger.Id).GetAwaiter().GetResult();
                        
                        if (danger != null)
                        {
                            dangerList.Items.RemoveAt(i);
                            dangerList.Items.Insert(i, danger);
                            dangerList.Invalidate();
                            dangerList.SetSelected(i, true);
                            _danger = danger;
                            break;
                        }
                    }

                    i++;
                }
            }

            // A danger not found in the list, such as an unsaved new one, is shown again as the
            // same in-memory object. ShowDanger also clears Dirty.
            ShowDanger(_danger);
        }

        private void dangerSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // The list is filtered only on Enter, Escape, Backspace or Delete, not on every typed
            // character.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape || e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
            {
                FilterDangers();
            }
        }

        private void dangerList_SelectedValueChanged(object sender, EventArgs e)
        {
            if (dangerList.SelectedItem is Danger danger)
            {
                ShowDanger(danger);
            }
            else
            {
                ShowDanger(null);
            }
        }

        /// <summary>
        /// Draws each danger row by hand: background colour first, then the danger's text.
        /// </summary>
        private void dangerList_DrawItem(object sender, DrawItemEventArgs e)
        {
            const int PADDING_LEFT = 2;
            
            // A negative index arrives when there is no item to draw, for example an empty list.
            if (e.Index < 0)
            {
                return;
            }

            // The cast relies on the list holding only Danger objects.
            var danger = (Danger)dangerList.Items[e.Index];

            // A disabled list, such as while edits are unsaved, is painted entirely in a light
            // grey so it looks locked.
            if (!dangerList.Enabled)
            {
                using var brush = new SolidBrush(SystemColors.ControlLight);
                
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            else
            {
                // With a global prof standard chosen, only dangers containing that code get the
                // highlight colours; others use the default background.
                if (_globalProfStandardCode != null)
                {
                    if (danger.ProfStandardCodes.Any(o => o.Id == _globalProfStandardCode.Id))
                    {
                        using var brush = new SolidBrush(e.State.HasFlag(DrawItemState.Selected)
                            ? _normalSelectionColor
                            : danger.IsArchived
                                ? _archivedItemColorGlobalProfStandardMode
                                : Color.LightSeaGreen);

                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                    else
                    {
                        e.DrawBackground();
                    }
                }
                else
                {
                    // Without a global prof standard, the selection colour has priority, then the
                    // archived colour, then white.
                    using var brush = new SolidBrush(e.State.HasFlag(DrawItemState.Selected)
                        ? _normalSelectionColor
                        : danger.IsArchived
                            ? _archivedItemColor
                            : Color.White);
                    
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }

            var text = danger.ToString();
            using var foreColorBrush = new SolidBrush(e.ForeColor);

            // The text starts 2 pixels right of the row's left edge.
            e.Graphics.DrawString(text, e.Font, foreColorBrush, e.Bounds.X + PADDING_LEFT, e.Bounds.Y);
            e.DrawFocusRectangle();
        }

        private void createDanger_Click(object sender, EventArgs e)
        {
            // The new danger is prefilled with the search text. ShowDanger resets Dirty, so Dirty
            // is set again afterwards to lock the list until the new danger is saved or cancelled.
            ShowDanger(new Danger { Name = dangerSearch.Text });
            dangerSearch.Text = string.Empty;
            Dirty = true;
        }

        /// <summary>
        /// Sample-based assignment is handled by the toolbar command group; the click handler only
        /// awaits it.
        /// </summary>
        private async void assignDangersBySample_Click(object sender, EventArgs e)
        {
            await _toolbarCommandGroup.AssignDangersBySampleCommand.ExecuteAsync();
        }

        private async void dangersBatchAssign_Click(object sender, EventArgs e)
        {
            await _toolbarCommandGroup.DangersBatchAssignCommand.ExecuteAsync();
        }

        private async void createProfStandardBySample_Click(object sender, EventArgs e)
        {
            await _toolbarCommandGroup.CreateProfStandardBySampleCommand.ExecuteAsync();
        }

        private async void dangersBatchUnlink_Click(object sender, EventArgs e)
        {
            await _toolbarCommandGroup.DangersBatchUnlinkCommand.ExecuteAsync();
        }
        
        /// <summary>
        /// Empties CopyPasteBuffer entirely, whatever type argument is given.
        /// </summary>
        private void ClearCopyPasteBuffer<T>() where T:class
        {
            CopyPasteBuffer.Clear();
        }
    }
}
