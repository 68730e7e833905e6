/*
 * Edits a profstandard's code and name in place. SetItem loads both values into text boxes. OK is
 * enabled only while both boxes are non-blank, and it writes the trimmed values back into the same
 * object, then closes with DialogResult.OK.
 */
using System.ComponentModel;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Directories;

/// <summary>
/// Ввод кода и наименования профстандарта. Изменяет переданный профстандарт.
/// </summary>
public class ProfStandardCodeForm : Form
{
    private ProfStandardCode _item;

    public ProfStandardCodeForm()
    {
        InitializeComponent();
        RefreshUiAvailability();
    }

    public void SetItem(ProfStandardCode item)
    {
        _item = item;
        valueTextBox.Text = item.Value ?? string.Empty;
        descriptionTextBox.Text = item.Description ?? string.Empty;
    }

    /// <summary>
    /// The as cast gives null when T is not compatible with ProfStandardCode.
    /// </summary>
    public T GetResult<T>() where T : class => _item as T;

    private void RefreshUiAvailability()
    {
        // The TextChanged handlers of both boxes call this, so the check runs again on every edit
        // in either box.
        okButton.Enabled = !string.IsNullOrWhiteSpace(valueTextBox.Text) && !string.IsNullOrWhiteSpace(descriptionTextBox.Text);
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        _item.Value = valueTextBox.Text.Trim();
        _item.Description = descriptionTextBox.Text.Trim();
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
    private Label descriptionLabel;
    private TextBox descriptionTextBox;
    private Button okButton;
    private Button cancelButton;

    private void InitializeComponent()
    {
        valueLabel = new Label();
        valueTextBox = new TextBox();
        descriptionLabel = new Label();
        descriptionTextBox = new TextBox();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();
        // 
        // valueLabel
        // 
        valueLabel.AutoSize = true;
        valueLabel.Location = new Point(12, 15);
        valueLabel.Name = "valueLabel";
        valueLabel.Text = "Код";
        // 
        // valueTextBox
        // 
        valueTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        valueTextBox.Location = new Point(110, 12);
        valueTextBox.Name = "valueTextBox";
        valueTextBox.Size = new Size(362, 23);
        valueTextBox.TabIndex = 0;
        valueTextBox.TextChanged += (_, _) => RefreshUiAvailability();
        // 
        // descriptionLabel
        // 
        descriptionLabel.AutoSize = true;
        descriptionLabel.Location = new Point(12, 44);
        descriptionLabel.Name = "descriptionLabel";
        descriptionLabel.Text = "Наименование";
        // 
        // descriptionTextBox
        // 
        descriptionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        descriptionTextBox.Location = new Point(110, 41);
        descriptionTextBox.Name = "descriptionTextBox";
        descriptionTextBox.Size = new Size(362, 23);
        descriptionTextBox.TabIndex = 1;
        descriptionTextBox.TextChanged += (_, _) => RefreshUiAvailability();
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Location = new Point(316, 79);
        okButton.Name = "okButton";
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 2;
        okButton.Text = "ОК";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += okButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(397, 79);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 3;
        cancelButton.Text = "Отмена";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // ProfStandardCodeForm
        // 
        AcceptButton = okButton;
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(484, 114);
        Controls.Add(valueLabel);
        Controls.Add(valueTextBox);
        Controls.Add(descriptionLabel);
        Controls.Add(descriptionTextBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ProfStandardCodeForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Профстандарт";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
