/*
 * Lets the user check any number of professional standard codes and non-archived dangers, then
 * link every checked code to every checked danger in memory. The constructor loads both lists from
 * the repositories and passes each to InitList, which wires its autocomplete filter, select-all
 * box and counter label. RefreshUiAvailability enables the apply button only while both lists have
 * a checked item. On confirmation apply_Click adds the missing links, exposes the dangers it
 * changed through Dangers and closes with OK.
 */
using System.ComponentModel;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Tools;

/// <summary>
/// Пакетное связывание выбранных опасностей с выбранными профстандартами.
/// </summary>
public class DangersBatchAssignForm : Form
{
    private readonly List<Danger> _modifiedDangers = new();
    /// <summary>
    /// Set while a list's ItemCheck handler updates its select-all box, so that box's
    /// CheckedChanged handler does not re-check or clear the whole list in response. Both lists
    /// share this one flag.
    /// </summary>
    private bool _omitMassCheckBoxEvents;

    /// <summary> Опасности, получившие новые связи (не сохранены). </summary>
    public IReadOnlyCollection<Danger> Dangers => _modifiedDangers;

    public DangersBatchAssignForm(ISearchableRepository<Danger> dangerRepository,
        IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository)
    {
        InitializeComponent();

        var profStandardItems = profStandardRepository.GetAll().OrderBy(o => o.Value).ToArray();
        // Archived dangers are left out, and both lists are sorted by their display value.
        var dangerItems = dangerRepository.GetAll(o => !o.IsArchived).OrderBy(o => o.Name).ToArray();

        InitList(profStandardFilter, checkProfStandards, profStandards, profStandardsIndicator, profStandardItems);
        InitList(dangerFilter, checkDangers, dangers, dangersIndicator, dangerItems);

        RefreshUiAvailability();
    }

    private void InitList(SimpleAutocompleteTextBox filter, CheckBox checkAll, CheckedListBox list, Label indicator, object[] items)
    {
        list.Items.AddRange(items);

        var autocompleteCollection = new AutoCompleteStringCollection();
        autocompleteCollection.AddRange(items.Select(o => o.ToString()).ToArray());
        filter.AutocompleteItems = autocompleteCollection;

        // Picking a suggestion checks and selects the first item whose display text matches it,
        // ignoring case. If nothing matches, nothing changes.
        filter.OnItemSelected += (_, args) =>
        {
            for (var i = 0; i < list.Items.Count; i++)
            {
                if (!string.Equals(list.Items[i].ToString(), args, StringComparison.OrdinalIgnoreCase))
                    continue;

                list.SetItemChecked(i, true);
                list.SelectedIndex = i;
                break;
            }
        };

        checkAll.CheckedChanged += (_, _) =>
        {
            if (_omitMassCheckBoxEvents)
                return;

            var check = checkAll.Checked;
            for (var i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, check);
        };

        // CheckedItems still holds the old state at this point, so the pending change is added by
        // hand: with 3 of 10 checked and one more being checked, checkedCount becomes 4.
        list.ItemCheck += (_, e) =>
        {
            // Событие приходит до смены отметки
            var checkedCount = list.CheckedItems.Count + (e.NewValue == e.CurrentValue ? 0 : e.NewValue == CheckState.Checked ? 1 : -1);

            _omitMassCheckBoxEvents = true;
            // None checked gives Unchecked, all checked gives Checked, and anything between gives
            // Indeterminate, which code can set even though ThreeState is off.
            checkAll.CheckState = checkedCount == 0
                ? CheckState.Unchecked
                : checkedCount == list.Items.Count ? CheckState.Checked : CheckState.Indeterminate;
            _omitMassCheckBoxEvents = false;

            indicator.Text = $"Выбрано {checkedCount} из {list.Items.Count}";
            // The list and its pending count are passed so the apply check uses the new count
            // rather than the stale CheckedItems value.
            RefreshUiAvailability(list, checkedCount);
        };

        indicator.Text = $"Выбрано 0 из {list.Items.Count}";
    }

    private void RefreshUiAvailability(CheckedListBox changedList = null, int changedListCount = 0)
    {
        // Uses the supplied count for the list that is changing and the live count for the other
        // list. Called with no arguments, both counts are live.
        int CheckedCount(CheckedListBox list) => list == changedList ? changedListCount : list.CheckedItems.Count;

        apply.Enabled = CheckedCount(profStandards) > 0 && CheckedCount(dangers) > 0;
    }

    private void apply_Click(object sender, EventArgs e)
    {
        var checkedProfStandards = profStandards.CheckedItems.Cast<ProfStandardCode>().ToArray();
        var checkedDangers = dangers.CheckedItems.Cast<Danger>().ToArray();

        if (!MessageBoxHelper.Ask($"Связать выбранные опасности ({checkedDangers.Length}) с выбранными профстандартами ({checkedProfStandards.Length})?"))
            return;

        // Cleared so that Dangers holds only the dangers changed by this pass.
        _modifiedDangers.Clear();
        foreach (var danger in checkedDangers)
        {
            // Codes are compared by Id, so only missing links are added. For example, a danger
            // already linked to A, with A and B checked, gets only B and is reported; a danger
            // linked to both is skipped.
            var newProfStandards = checkedProfStandards
                .Where(o => !danger.ProfStandardCodes.Any(p => p.Id == o.Id))
                .ToArray();
            if (!newProfStandards.Any())
                continue;

            foreach (var profStandard in newProfStandards)
                danger.ProfStandardCodes.Add(profStandard);

            _modifiedDangers.Add(danger);
        }

        // When every checked danger already has every checked code, the user is told so and the
        // dialog stays open.
        if (!_modifiedDangers.Any())
        {
            MessageBoxHelper.Info("Выбранные опасности уже связаны с выбранными профстандартами");
            return;
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    #region Disposal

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
    private TableLayoutPanel tableLayoutPanel;
    private GroupBox groupBox1;
    private SimpleAutocompleteTextBox profStandardFilter;
    private CheckBox checkProfStandards;
    private CheckedListBox profStandards;
    private Label profStandardsIndicator;
    private GroupBox groupBox2;
    private SimpleAutocompleteTextBox dangerFilter;
    private CheckBox checkDangers;
    private CheckedListBox dangers;
    private Label dangersIndicator;
    private Panel panel1;
    private Button apply;
    private Button cancel;

    private void InitializeComponent()
    {
        tableLayoutPanel = new TableLayoutPanel();
        groupBox1 = new GroupBox();
        profStandardFilter = new SimpleAutocompleteTextBox();
        checkProfStandards = new CheckBox();
        profStandards = new CheckedListBox();
        profStandardsIndicator = new Label();
        groupBox2 = new GroupBox();
        dangerFilter = new SimpleAutocompleteTextBox();
        checkDangers = new CheckBox();
        dangers = new CheckedListBox();
        dangersIndicator = new Label();
        panel1 = new Panel();
        apply = new Button();
        cancel = new Button();
        tableLayoutPanel.SuspendLayout();
        groupBox1.SuspendLayout();
        groupBox2.SuspendLayout();
        panel1.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutPanel
        // 
        tableLayoutPanel.ColumnCount = 2;
        tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
        tableLayoutPanel.Controls.Add(groupBox1, 0, 0);
        tableLayoutPanel.Controls.Add(groupBox2, 1, 0);
        tableLayoutPanel.Dock = DockStyle.Fill;
        tableLayoutPanel.Name = "tableLayoutPanel";
        tableLayoutPanel.RowCount = 1;
        tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanel.TabIndex = 0;
        // 
        // groupBox1
        // 
        groupBox1.Controls.Add(profStandards);
        groupBox1.Controls.Add(profStandardsIndicator);
        groupBox1.Controls.Add(checkProfStandards);
        groupBox1.Controls.Add(profStandardFilter);
        groupBox1.Dock = DockStyle.Fill;
        groupBox1.Name = "groupBox1";
        groupBox1.TabIndex = 0;
        groupBox1.TabStop = false;
        groupBox1.Text = "Профстандарты";
        // 
        // profStandardFilter
        // 
        profStandardFilter.ClearInputOnItemSelect = true;
        profStandardFilter.Dock = DockStyle.Top;
        profStandardFilter.Name = "profStandardFilter";
        profStandardFilter.Placeholder = "Начните ввод...";
        profStandardFilter.TabIndex = 0;
        // 
        // checkProfStandards
        // 
        checkProfStandards.Dock = DockStyle.Top;
        checkProfStandards.Name = "checkProfStandards";
        checkProfStandards.TabIndex = 1;
        checkProfStandards.Text = "Выбрать все";
        checkProfStandards.ThreeState = false;
        checkProfStandards.UseVisualStyleBackColor = true;
        // 
        // profStandards
        // 
        profStandards.CheckOnClick = true;
        profStandards.Dock = DockStyle.Fill;
        profStandards.FormattingEnabled = true;
        profStandards.IntegralHeight = false;
        profStandards.Name = "profStandards";
        profStandards.TabIndex = 2;
        // 
        // profStandardsIndicator
        // 
        profStandardsIndicator.Dock = DockStyle.Bottom;
        profStandardsIndicator.Name = "profStandardsIndicator";
        profStandardsIndicator.Size = new Size(100, 20);
        profStandardsIndicator.Text = "Выбрано";
        // 
        // groupBox2
        // 
        groupBox2.Controls.Add(dangers);
        groupBox2.Controls.Add(dangersIndicator);
        groupBox2.Controls.Add(checkDangers);
        groupBox2.Controls.Add(dangerFilter);
        groupBox2.Dock = DockStyle.Fill;
        groupBox2.Name = "groupBox2";
        groupBox2.TabIndex = 1;
        groupBox2.TabStop = false;
        groupBox2.Text = "Опасности";
        // 
        // dangerFilter
        // 
        dangerFilter.ClearInputOnItemSelect = true;
        dangerFilter.Dock = DockStyle.Top;
        dangerFilter.Name = "dangerFilter";
        dangerFilter.Placeholder = "Начните ввод...";
        dangerFilter.TabIndex = 0;
        // 
        // checkDangers
        // 
        checkDangers.Dock = DockStyle.Top;
        checkDangers.Name = "checkDangers";
        checkDangers.TabIndex = 1;
        checkDangers.Text = "Выбрать все";
        checkDangers.ThreeState = false;
        checkDangers.UseVisualStyleBackColor = true;
        // 
        // dangers
        // 
        dangers.CheckOnClick = true;
        dangers.Dock = DockStyle.Fill;
        dangers.FormattingEnabled = true;
        dangers.IntegralHeight = false;
        dangers.Name = "dangers";
        dangers.TabIndex = 2;
        // 
        // dangersIndicator
        // 
        dangersIndicator.Dock = DockStyle.Bottom;
        dangersIndicator.Name = "dangersIndicator";
        dangersIndicator.Size = new Size(100, 20);
        dangersIndicator.Text = "Выбрано";
        // 
        // panel1
        // 
        panel1.Controls.Add(apply);
        panel1.Controls.Add(cancel);
        panel1.Dock = DockStyle.Bottom;
        panel1.Name = "panel1";
        panel1.Size = new Size(884, 40);
        panel1.TabIndex = 1;
        // 
        // apply
        // 
        apply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        apply.Location = new Point(716, 8);
        apply.Name = "apply";
        apply.Size = new Size(75, 23);
        apply.TabIndex = 0;
        apply.Text = "Связать";
        apply.UseVisualStyleBackColor = true;
        apply.Click += apply_Click;
        // 
        // cancel
        // 
        cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancel.DialogResult = DialogResult.Cancel;
        cancel.Location = new Point(797, 8);
        cancel.Name = "cancel";
        cancel.Size = new Size(75, 23);
        cancel.TabIndex = 1;
        cancel.Text = "Отмена";
        cancel.UseVisualStyleBackColor = true;
        // 
        // DangersBatchAssignForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancel;
        ClientSize = new Size(884, 501);
        Controls.Add(tableLayoutPanel);
        Controls.Add(panel1);
        MinimizeBox = false;
        Name = "DangersBatchAssignForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Пакетное связывание опасностей с профстандартами";
        tableLayoutPanel.ResumeLayout(false);
        groupBox1.ResumeLayout(false);
        groupBox2.ResumeLayout(false);
        panel1.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
