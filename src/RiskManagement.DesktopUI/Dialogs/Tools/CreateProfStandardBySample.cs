/*
 * Builds a new, unsaved profstandard from a sample. Picking a sample in the autocomplete box loads
 * it from the repository and lists its dangers, all checked. The user unticks unwanted dangers and
 * enters a new code and name. Create checks that the code is free, puts the result in ProfStandard
 * and closes with DialogResult.OK. RefreshUiAvailability keeps the select-all box, the group
 * caption and the Create button in step with these inputs.
 */
using System.ComponentModel;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Tools;

/// <summary>
/// Создание нового профстандарта с опасностями, взятыми у профстандарта-образца.
/// </summary>
public class CreateProfStandardBySample : Form
{
    private readonly IExtendedDirectoryRepository<ProfStandardCode> _profStandardRepository;
    private ProfStandardCode _sample;
    /// <summary>
    /// This flag is set while RefreshUiAvailability changes the select-all state. It stops the
    /// CheckedChanged handler from treating that change as a click and re-ticking every item.
    /// </summary>
    private bool _omitMassCheckBoxEvents;

    /// <summary> Новый профстандарт (не сохранен). </summary>
    public ProfStandardCode ProfStandard { get; private set; }

    public CreateProfStandardBySample(IExtendedDirectoryRepository<ProfStandardCode> profStandardRepository)
    {
        InitializeComponent();
        _profStandardRepository = profStandardRepository;

        var autocompleteCollection = new AutoCompleteStringCollection();
        autocompleteCollection.AddRange(profStandardRepository.GetValues().ToArray());
        sampleProfStandard.AutocompleteItems = autocompleteCollection;

        InitHandlers();
        RefreshUiAvailability();
    }

    private void InitHandlers()
    {
        sampleProfStandard.OnItemSelected += (_, args) =>
        {
            var code = ProfStandardCode.FromString(args)?.value;
            // Input that yields no code clears the sample and empties the list.
            _sample = string.IsNullOrWhiteSpace(code) ? null : _profStandardRepository.Get(code);

            dangers.Items.Clear();
            // Dangers are sorted by name and added checked, so the new profstandard takes all of
            // them unless the user unticks some.
            foreach (var danger in _sample?.Dangers.OrderBy(o => o.Name) ?? Enumerable.Empty<Danger>())
                dangers.Items.Add(danger, true);

            RefreshUiAvailability();
        };

        checkDangers.CheckedChanged += (_, _) =>
        {
            if (_omitMassCheckBoxEvents)
                return;

            var check = checkDangers.Checked;
            for (var i = 0; i < dangers.Items.Count; i++)
                dangers.SetItemChecked(i, check);

            RefreshUiAvailability();
        };
        // ItemCheck fires before the state changes, so CheckedItems still holds the old count. The
        // delta of +1, −1 or 0 corrects this. For example, with 3 of 5 checked, ticking one more
        // shows 4.
        dangers.ItemCheck += (_, e) => RefreshUiAvailability(e.NewValue == e.CurrentValue ? 0 : e.NewValue == CheckState.Checked ? 1 : -1);
        code.TextChanged += (_, _) => RefreshUiAvailability();
        description.TextChanged += (_, _) => RefreshUiAvailability();
    }

    private void RefreshUiAvailability(int pendingChange = 0)
    {
        var checkedCount = dangers.CheckedItems.Count + pendingChange;
        var totalCount = dangers.Items.Count;

        _omitMassCheckBoxEvents = true;
        // None checked gives Unchecked, all checked gives Checked, and anything in between gives
        // Indeterminate. An empty list gives Unchecked, because 0 is tested first.
        checkDangers.CheckState = checkedCount == 0
            ? CheckState.Unchecked
            : checkedCount == totalCount ? CheckState.Checked : CheckState.Indeterminate;
        _omitMassCheckBoxEvents = false;

        checkDangers.Enabled = totalCount > 0;
        dangersGroupBox.Text = $"Опасности образца: выбрано {checkedCount} из {totalCount}";
        // No checked danger is required, so a profstandard with an empty danger list can be
        // created.
        apply.Enabled = _sample != null
                        && !string.IsNullOrWhiteSpace(code.Text)
                        && !string.IsNullOrWhiteSpace(description.Text);
    }

    private void apply_Click(object sender, EventArgs e)
    {
        var value = code.Text.Trim();
        // A non-null result from Get is treated as a code that is already taken. The dialog stays
        // open so another code can be entered.
        if (_profStandardRepository.Get(value) != null)
        {
            MessageBoxHelper.Info($"Профстандарт с кодом {value} уже существует");
            return;
        }

        ProfStandard = new ProfStandardCode
        {
            Value = value,
            Description = description.Text.Trim(),
            Dangers = dangers.CheckedItems.Cast<Danger>().ToList()
        };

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
    private Label label1;
    private SimpleAutocompleteTextBox sampleProfStandard;
    private Label label2;
    private TextBox code;
    private Label label3;
    private TextBox description;
    private GroupBox dangersGroupBox;
    private CheckBox checkDangers;
    private CheckedListBox dangers;
    private Button apply;
    private Button cancel;

    private void InitializeComponent()
    {
        label1 = new Label();
        sampleProfStandard = new SimpleAutocompleteTextBox();
        label2 = new Label();
        code = new TextBox();
        label3 = new Label();
        description = new TextBox();
        dangersGroupBox = new GroupBox();
        checkDangers = new CheckBox();
        dangers = new CheckedListBox();
        apply = new Button();
        cancel = new Button();
        dangersGroupBox.SuspendLayout();
        SuspendLayout();
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(12, 15);
        label1.Name = "label1";
        label1.Text = "Образец";
        // 
        // sampleProfStandard
        // 
        sampleProfStandard.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        sampleProfStandard.ClearInputOnItemSelect = false;
        sampleProfStandard.Location = new Point(120, 12);
        sampleProfStandard.Name = "sampleProfStandard";
        sampleProfStandard.Placeholder = "Начните ввод...";
        sampleProfStandard.Size = new Size(552, 23);
        sampleProfStandard.TabIndex = 0;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(12, 44);
        label2.Name = "label2";
        label2.Text = "Новый код";
        // 
        // code
        // 
        code.Location = new Point(120, 41);
        code.Name = "code";
        code.Size = new Size(150, 23);
        code.TabIndex = 1;
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Location = new Point(12, 73);
        label3.Name = "label3";
        label3.Text = "Наименование";
        // 
        // description
        // 
        description.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        description.Location = new Point(120, 70);
        description.Name = "description";
        description.Size = new Size(552, 23);
        description.TabIndex = 2;
        // 
        // dangersGroupBox
        // 
        dangersGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        dangersGroupBox.Controls.Add(checkDangers);
        dangersGroupBox.Controls.Add(dangers);
        dangersGroupBox.Location = new Point(12, 102);
        dangersGroupBox.Name = "dangersGroupBox";
        dangersGroupBox.Size = new Size(660, 290);
        dangersGroupBox.TabIndex = 3;
        dangersGroupBox.TabStop = false;
        dangersGroupBox.Text = "Опасности образца";
        // 
        // checkDangers
        // 
        checkDangers.AutoSize = true;
        checkDangers.Location = new Point(10, 22);
        checkDangers.Name = "checkDangers";
        checkDangers.TabIndex = 0;
        checkDangers.Text = "Выбрать все";
        checkDangers.ThreeState = false;
        checkDangers.UseVisualStyleBackColor = true;
        // 
        // dangers
        // 
        dangers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        dangers.CheckOnClick = true;
        dangers.FormattingEnabled = true;
        dangers.IntegralHeight = false;
        dangers.Location = new Point(10, 46);
        dangers.Name = "dangers";
        dangers.Size = new Size(640, 234);
        dangers.TabIndex = 1;
        // 
        // apply
        // 
        apply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        apply.Location = new Point(516, 402);
        apply.Name = "apply";
        apply.Size = new Size(75, 23);
        apply.TabIndex = 4;
        apply.Text = "Создать";
        apply.UseVisualStyleBackColor = true;
        apply.Click += apply_Click;
        // 
        // cancel
        // 
        cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancel.DialogResult = DialogResult.Cancel;
        cancel.Location = new Point(597, 402);
        cancel.Name = "cancel";
        cancel.Size = new Size(75, 23);
        cancel.TabIndex = 5;
        cancel.Text = "Отмена";
        cancel.UseVisualStyleBackColor = true;
        // 
        // CreateProfStandardBySample
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancel;
        ClientSize = new Size(684, 437);
        Controls.Add(label1);
        Controls.Add(sampleProfStandard);
        Controls.Add(label2);
        Controls.Add(code);
        Controls.Add(label3);
        Controls.Add(description);
        Controls.Add(dangersGroupBox);
        Controls.Add(apply);
        Controls.Add(cancel);
        MinimizeBox = false;
        Name = "CreateProfStandardBySample";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Создание профстандарта по образцу";
        dangersGroupBox.ResumeLayout(false);
        dangersGroupBox.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
