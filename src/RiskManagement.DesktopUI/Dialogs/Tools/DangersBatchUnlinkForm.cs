/*
 * Lets the user pick professional-standard codes from a checked list and remove every danger link
 * from the picked ones. The constructor loads all codes from the repository, fills the list and
 * the autocomplete, and wires handlers. Those handlers keep the mass check box, the "selected N of
 * M" label and the apply button in step with the list. On apply, the linked items have their
 * Dangers cleared in place, and ProfStandards returns them once the form closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Tools;

public class DangersBatchUnlinkForm : Form
{
    /// <summary>
    /// Full set loaded at construction. Its count is compared with the checked count to detect a
    /// batch that covers everything.
    /// </summary>
    private readonly IReadOnlyCollection<ProfStandardCode> _profStandards;
    /// <summary>
    /// Filled only on apply, with the items whose Dangers were cleared; it stays empty if the
    /// dialog is closed without applying.
    /// </summary>
    private readonly List<ProfStandardCode> _modifiedProfstandards;

    public IReadOnlyCollection<ProfStandardCode> ProfStandards => _modifiedProfstandards;

    /// <summary>
    /// True while RefreshMassCheckBox sets the mass box's state, so the CheckedChanged handler does
    /// not push that state back into every list item.
    /// </summary>
    private bool _omitMassCheckBoxEvents;

    #region Init

    public DangersBatchUnlinkForm(IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository)
    {
        InitializeComponent();
        // Runs before the list is filled, so apply starts disabled.
        UpdateInputAvailability();
        _profStandards = profStandardRepository.GetAllDeep();
        _modifiedProfstandards = new List<ProfStandardCode>();

        var autocompleteCollection = new AutoCompleteStringCollection();
        autocompleteCollection.AddRange(profStandardRepository.GetValues().ToArray());
        profStandardFilter.AutocompleteItems = autocompleteCollection;

        InitHandlers();
        FillProfStandards(_profStandards);

        // Syncs the mass box and label with the freshly filled list, e.g. Unchecked and "0 of M".
        RefreshMassCheckBox(profStandards, checkProfstandards, profStandardSelectionIndicatorLabel);
    }

    private void InitHandlers()
    {
        // Copies the mass box's Checked value onto every item, then recounts. It is skipped when
        // the change came from RefreshMassCheckBox. Indeterminate reads as Checked, so without
        // that guard a partial selection would turn into all items checked.
        void RefreshMassListBox(CheckBox checkBox, CheckedListBox listBox, Label label)
        {
            if (_omitMassCheckBoxEvents)
                return;

            var count = listBox.Items.Count;
            for (var i = 0; i < count; i++)
                listBox.SetItemChecked(i, checkBox.Checked);

            var checkedCount = listBox.CheckedItems.Count;
            label.Text = $@"Выбрано {checkedCount} из {count}";

            UpdateInputAvailability();
        }

        // Recounts on mouse and key release, by which point a click or space toggle has already
        // updated CheckedItems.
        profStandards.MouseUp += (_, _) => { RefreshMassCheckBox(profStandards, checkProfstandards, profStandardSelectionIndicatorLabel); };
        profStandards.KeyUp += (_, _) => { RefreshMassCheckBox(profStandards, checkProfstandards, profStandardSelectionIndicatorLabel); };
        checkProfstandards.CheckedChanged += (_, _) =>
        {
            RefreshMassListBox(checkProfstandards, profStandards, profStandardSelectionIndicatorLabel);
        };

        profStandardFilter.OnItemSelected += (_, args) =>
        {
            // Checks the first item whose Description equals the alias parsed from the picked
            // suggestion, ignoring case. A null or blank alias changes nothing.
            CheckMatchInListBox(profStandards,
            ProfStandardCode.FromString(args)?.alias,
                static (ProfStandardCode x) => x.Description);

            RefreshMassCheckBox(profStandards, checkProfstandards, profStandardSelectionIndicatorLabel);
        };
    }

    private void RefreshMassCheckBox(CheckedListBox listBox, CheckBox checkBox, Label label)
    {
        _omitMassCheckBoxEvents = true;
        var checkedCount = listBox.CheckedItems.Count;
        var totalCount = listBox.Items.Count;
        // E.g. 2 of 5 checked gives Indeterminate, 0 gives Unchecked, and 5 of 5 gives Checked. An
        // empty list lands on Unchecked.
        if (checkedCount > 0 && checkedCount < totalCount)
            checkBox.CheckState = CheckState.Indeterminate;
        else if (checkedCount == 0)
            checkBox.CheckState = CheckState.Unchecked;
        else
            checkBox.CheckState = CheckState.Checked;

        label.Text = $@"Выбрано {checkedCount} из {totalCount}";

        UpdateInputAvailability();
        _omitMassCheckBoxEvents = false;
    }

    private void CheckMatchInListBox<TItem>(CheckedListBox listBox, string sample, Func<TItem, string> getId)
    {
        if (listBox == null || string.IsNullOrWhiteSpace(sample))
            return;

        var itemIndex = 0;
        foreach (var profstandard in listBox.Items)
        {
            // Items not of type TItem are skipped but still counted, so itemIndex stays aligned
            // with the list. Only the first match is selected and checked.
            if (profstandard is TItem item && getId(item).Equals(sample, StringComparison.OrdinalIgnoreCase))
            {
                listBox.SetSelected(itemIndex, value: true);
                listBox.SetItemChecked(itemIndex, true);
                return;
            }

            itemIndex++;
        }
    }

    #endregion

    private void UpdateInputAvailability()
    {
        // Apply needs at least one checked item.
        this.apply.Enabled = profStandards.CheckedItems.Count > 0;
    }

    private void FillProfStandards(IReadOnlyCollection<ProfStandardCode> items)
    {
        profStandards.Items.Clear();
        profStandards.Items.AddRange(items.ToArray());
    }


    #region Actions 

    private void apply_Click(object sender, EventArgs e)
    {
        var checkedItems = new List<ProfStandardCode>();
        foreach (var item in profStandards.CheckedItems)
            checkedItems.Add(item as ProfStandardCode);

        // E.g. 5 checked with 3 having dangers: linkedCount is 3, and the prompt shows both 5 and
        // 3.
        var linkedCount = checkedItems.Count(o => o.Dangers.Any());
        if (linkedCount == 0)
        {
            MessageBoxHelper.Info("Ни один из выбранных профстандартов не связан с опасностями");
            return;
        }
        if (!MessageBoxHelper.Ask($"Выбрано профстандартов: {checkedItems.Count}. Из них {linkedCount} имеют связанные опасности. Удалить для них связь с опасностями?"))
            return;

        // A second confirmation is asked when every loaded code is checked.
        if (checkedItems.Count == _profStandards.Count && !MessageBoxHelper.Ask("Выбраны ВСЕ доступные профстандарты, продолжить?"))
            return;

        // Set before Close so the caller sees OK. The result list is cleared first, so it holds
        // only this run's items.
        DialogResult = DialogResult.OK;
        _modifiedProfstandards.Clear();
        foreach (var checkedItem in profStandards.CheckedItems)
        {
            ProfStandardCode profstandard = checkedItem as ProfStandardCode;
            // Items without dangers are left out of the result.
            if (!profstandard.Dangers.Any())
                continue;

            // Clears Dangers on the same object held by the check list and _profStandards.
            profstandard.Dangers.Clear();
            _modifiedProfstandards.Add(profstandard);
        }
        Close();
    }

    #endregion

    #region Disposal

    /// <summary>
    /// Designer components are disposed only on an explicit Dispose, not from a finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Designer

    private IContainer components;
    private Button apply;
    private GroupBox groupBox2;
    private Panel panel1;
    private CheckedListBox profStandards;
    private CheckBox checkProfstandards;
    private Panel panel2;
    private SimpleAutocompleteTextBox profStandardFilter;
    private Label profStandardSelectionIndicatorLabel;

    private void InitializeComponent()
    {
        apply = new Button();
        groupBox2 = new GroupBox();
        profStandardSelectionIndicatorLabel = new Label();
        panel2 = new Panel();
        profStandardFilter = new SimpleAutocompleteTextBox();
        checkProfstandards = new CheckBox();
        profStandards = new CheckedListBox();
        panel1 = new Panel();
        groupBox2.SuspendLayout();
        panel2.SuspendLayout();
        panel1.SuspendLayout();
        SuspendLayout();
        // 
        // apply
        // 
        apply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        apply.Location = new Point(608, 8);
        apply.Name = "apply";
        apply.Size = new Size(101, 23);
        apply.TabIndex = 4;
        apply.Text = "Удалить связь";
        apply.UseVisualStyleBackColor = true;
        apply.Click += apply_Click;
        // 
        // groupBox2
        // 
        groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        groupBox2.Controls.Add(profStandardSelectionIndicatorLabel);
        groupBox2.Controls.Add(panel2);
        groupBox2.Controls.Add(profStandards);
        groupBox2.Location = new Point(12, 12);
        groupBox2.Name = "groupBox2";
        groupBox2.Size = new Size(692, 356);
        groupBox2.TabIndex = 6;
        groupBox2.TabStop = false;
        groupBox2.Text = "Профстандарты";
        // 
        // profStandardSelectionIndicatorLabel
        // 
        profStandardSelectionIndicatorLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        profStandardSelectionIndicatorLabel.AutoSize = true;
        profStandardSelectionIndicatorLabel.Location = new Point(15, 336);
        profStandardSelectionIndicatorLabel.Name = "profStandardSelectionIndicatorLabel";
        profStandardSelectionIndicatorLabel.Size = new Size(57, 15);
        profStandardSelectionIndicatorLabel.TabIndex = 7;
        profStandardSelectionIndicatorLabel.Text = "Выбрано";
        // 
        // panel2
        // 
        panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        panel2.BackColor = SystemColors.ScrollBar;
        panel2.Controls.Add(profStandardFilter);
        panel2.Controls.Add(checkProfstandards);
        panel2.Location = new Point(19, 20);
        panel2.Name = "panel2";
        panel2.Size = new Size(663, 25);
        panel2.TabIndex = 6;
        // 
        // profStandardFilter
        // 
        profStandardFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        profStandardFilter.AutocompleteItems = null;
        profStandardFilter.ClearInputOnItemSelect = true;
        profStandardFilter.Location = new Point(22, 1);
        profStandardFilter.Name = "profStandardFilter";
        profStandardFilter.Placeholder = "Начните ввод...";
        profStandardFilter.Size = new Size(639, 23);
        profStandardFilter.TabIndex = 6;
        // 
        // checkProfstandards
        // 
        checkProfstandards.AutoSize = true;
        checkProfstandards.Location = new Point(3, 5);
        checkProfstandards.Name = "checkProfstandards";
        checkProfstandards.Size = new Size(15, 14);
        checkProfstandards.TabIndex = 5;
        checkProfstandards.ThreeState = false;
        checkProfstandards.UseVisualStyleBackColor = true;
        // 
        // profStandards
        // 
        profStandards.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        profStandards.FormattingEnabled = true;
        profStandards.Location = new Point(19, 44);
        profStandards.Name = "profStandards";
        profStandards.ScrollAlwaysVisible = true;
        profStandards.Size = new Size(663, 274);
        profStandards.TabIndex = 4;
        // 
        // panel1
        // 
        panel1.Controls.Add(apply);
        panel1.Dock = DockStyle.Bottom;
        panel1.Location = new Point(0, 368);
        panel1.Name = "panel1";
        panel1.Size = new Size(716, 40);
        panel1.TabIndex = 8;
        // 
        // DangersBatchUnlinkForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(716, 408);
        Controls.Add(groupBox2);
        Controls.Add(panel1);
        MinimizeBox = false;
        Name = "BatchUnlinkDangersForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Удаление связей профстандартов с опасностями";
        groupBox2.ResumeLayout(false);
        groupBox2.PerformLayout();
        panel2.ResumeLayout(false);
        panel2.PerformLayout();
        panel1.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
