/*
 * Edits a Measure in place. The constructor fills the periodicity and responsible drop-downs with
 * suggestion values, and SetItem copies the measure's fields into the controls. OK writes the
 * trimmed text back into that same object and closes with DialogResult.OK. Cancel leaves the
 * object untouched, because nothing is written until OK.
 */
using System.ComponentModel;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Directories;

/// <summary>
/// Ввод мероприятия: наименование, периодичность и ответственные (с подсказками из значений организации).
/// Изменяет переданное мероприятие.
/// </summary>
public class MeasureForm : Form
{
    /// <summary>
    /// The measure being edited. SetItem must assign it before OK is clicked, because
    /// okButton_Click writes into it.
    /// </summary>
    private Measure _item;

    /// <param name="periodicities">Известные значения периодичности.</param>
    /// <param name="responsibles">Известные значения ответственных.</param>
    public MeasureForm(IReadOnlyCollection<string> periodicities, IReadOnlyCollection<string> responsibles)
    {
        InitializeComponent();

        // No DropDownList style is set, so these values are only suggestions and the user can
        // still type free text.
        periodicityComboBox.Items.AddRange(periodicities.Cast<object>().ToArray());
        responsibleComboBox.Items.AddRange(responsibles.Cast<object>().ToArray());

        // This runs before SetItem, so OK starts disabled until the name box gets non-blank text.
        RefreshUiAvailability();
    }

    public void SetItem(Measure item)
    {
        _item = item;
        valueTextBox.Text = item.Value ?? string.Empty;
        periodicityComboBox.Text = item.Periodicity ?? string.Empty;
        responsibleComboBox.Text = item.Responsible ?? string.Empty;
    }

    /// <summary>
    /// The as cast gives null when T is not compatible with Measure.
    /// </summary>
    public T GetResult<T>() where T : class => _item as T;

    private void RefreshUiAvailability()
    {
        okButton.Enabled = !string.IsNullOrWhiteSpace(valueTextBox.Text);
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        _item.Value = valueTextBox.Text.Trim();
        // A blank periodicity or responsible is stored as null, not as an empty string. The name
        // needs no such check, because OK is disabled while it is blank.
        _item.Periodicity = string.IsNullOrWhiteSpace(periodicityComboBox.Text) ? null : periodicityComboBox.Text.Trim();
        _item.Responsible = string.IsNullOrWhiteSpace(responsibleComboBox.Text) ? null : responsibleComboBox.Text.Trim();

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
    private Label valueLabel;
    private TextBox valueTextBox;
    private Label periodicityLabel;
    private ComboBox periodicityComboBox;
    private Label responsibleLabel;
    private ComboBox responsibleComboBox;
    private Button okButton;
    private Button cancelButton;

    private void InitializeComponent()
    {
        valueLabel = new Label();
        valueTextBox = new TextBox();
        periodicityLabel = new Label();
        periodicityComboBox = new ComboBox();
        responsibleLabel = new Label();
        responsibleComboBox = new ComboBox();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();
        // 
        // valueLabel
        // 
        valueLabel.AutoSize = true;
        valueLabel.Location = new Point(12, 15);
        valueLabel.Name = "valueLabel";
        valueLabel.Text = "Мероприятие";
        // 
        // valueTextBox
        // 
        valueTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        valueTextBox.Location = new Point(120, 12);
        valueTextBox.Name = "valueTextBox";
        valueTextBox.Size = new Size(452, 23);
        valueTextBox.TabIndex = 0;
        valueTextBox.TextChanged += (_, _) => RefreshUiAvailability();
        // 
        // periodicityLabel
        // 
        periodicityLabel.AutoSize = true;
        periodicityLabel.Location = new Point(12, 44);
        periodicityLabel.Name = "periodicityLabel";
        periodicityLabel.Text = "Периодичность";
        // 
        // periodicityComboBox
        // 
        periodicityComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        periodicityComboBox.Location = new Point(120, 41);
        periodicityComboBox.Name = "periodicityComboBox";
        periodicityComboBox.Size = new Size(452, 23);
        periodicityComboBox.TabIndex = 1;
        // 
        // responsibleLabel
        // 
        responsibleLabel.AutoSize = true;
        responsibleLabel.Location = new Point(12, 73);
        responsibleLabel.Name = "responsibleLabel";
        responsibleLabel.Text = "Ответственные";
        // 
        // responsibleComboBox
        // 
        responsibleComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        responsibleComboBox.Location = new Point(120, 70);
        responsibleComboBox.Name = "responsibleComboBox";
        responsibleComboBox.Size = new Size(452, 23);
        responsibleComboBox.TabIndex = 2;
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Location = new Point(416, 106);
        okButton.Name = "okButton";
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 3;
        okButton.Text = "ОК";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += okButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(497, 106);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 4;
        cancelButton.Text = "Отмена";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // MeasureForm
        // 
        AcceptButton = okButton;
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(584, 141);
        Controls.Add(valueLabel);
        Controls.Add(valueTextBox);
        Controls.Add(periodicityLabel);
        Controls.Add(periodicityComboBox);
        Controls.Add(responsibleLabel);
        Controls.Add(responsibleComboBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "MeasureForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Мероприятие";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
