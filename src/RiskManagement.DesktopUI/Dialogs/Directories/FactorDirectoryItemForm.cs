/*
 * Edits a directory item's text and, for consequences, exposures and frequencies, its numeric
 * factor, writing the changes into the object given to SetItem when OK is pressed. The factor is
 * read and written by switching on those three types; any other item shows 0 and only its text is
 * changed. The value passes through the spin box as a decimal, limited to the range -1,000,000 to
 * 1,000,000 with three decimal places shown.
 */
using System.ComponentModel;
using RiskManagement.Entities.Directory;
using DirectoryItem = RiskManagement.Entities.Directory.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Directories;

/// <summary>
/// Ввод значения и коэффициента элемента справочника (последствия, воздействия, частоты).
/// Изменяет переданный элемент.
/// </summary>
public class FactorDirectoryItemForm : Form
{
    private DirectoryItem _item;

    public FactorDirectoryItemForm()
    {
        InitializeComponent();
        RefreshUiAvailability();
    }

    public void SetItem(DirectoryItem item)
    {
        _item = item;
        // A null item shows empty text and a factor of 0.
        valueTextBox.Text = item?.Value ?? string.Empty;

        var factor = item switch
        {
            Consequence consequence => consequence.Factor,
            Exposure exposure => exposure.Factor,
            Frequency frequency => frequency.Factor,
            _ => 0d
        };
        // Clamped to the spin box range first, because Value rejects values outside it; a factor
        // of 2,500,000 is shown as 1,000,000.
        factorInput.Value = Math.Max(factorInput.Minimum, Math.Min(factorInput.Maximum, (decimal)factor));
    }

    public T GetResult<T>() where T : class => _item as T;

    private void RefreshUiAvailability()
    {
        // OK stays disabled while the text is blank.
        okButton.Enabled = !string.IsNullOrWhiteSpace(valueTextBox.Text);
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        // Converted back to double, so a factor that was clamped in SetItem is written back
        // clamped.
        var factor = (double)factorInput.Value;

        _item.Value = valueTextBox.Text.Trim();
        // Types other than these three receive only the new text.
        switch (_item)
        {
            case Consequence consequence:
                consequence.Factor = factor;
                break;
            case Exposure exposure:
                exposure.Factor = factor;
                break;
            case Frequency frequency:
                frequency.Factor = factor;
                break;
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
    private Label valueLabel;
    private TextBox valueTextBox;
    private Label factorLabel;
    private NumericUpDown factorInput;
    private Button okButton;
    private Button cancelButton;

    private void InitializeComponent()
    {
        valueLabel = new Label();
        valueTextBox = new TextBox();
        factorLabel = new Label();
        factorInput = new NumericUpDown();
        okButton = new Button();
        cancelButton = new Button();
        ((ISupportInitialize)factorInput).BeginInit();
        SuspendLayout();
        // 
        // valueLabel
        // 
        valueLabel.AutoSize = true;
        valueLabel.Location = new Point(12, 15);
        valueLabel.Name = "valueLabel";
        valueLabel.Text = "Значение";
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
        // factorLabel
        // 
        factorLabel.AutoSize = true;
        factorLabel.Location = new Point(12, 44);
        factorLabel.Name = "factorLabel";
        factorLabel.Text = "Коэффициент";
        // 
        // factorInput
        // 
        factorInput.DecimalPlaces = 3;
        factorInput.Increment = 0.1M;
        factorInput.Location = new Point(110, 41);
        factorInput.Maximum = 1000000M;
        factorInput.Minimum = -1000000M;
        factorInput.Name = "factorInput";
        factorInput.Size = new Size(120, 23);
        factorInput.TabIndex = 1;
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Location = new Point(316, 78);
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
        cancelButton.Location = new Point(397, 78);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 3;
        cancelButton.Text = "Отмена";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // FactorDirectoryItemForm
        // 
        AcceptButton = okButton;
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(484, 113);
        Controls.Add(valueLabel);
        Controls.Add(valueTextBox);
        Controls.Add(factorLabel);
        Controls.Add(factorInput);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FactorDirectoryItemForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Элемент справочника";
        ((ISupportInitialize)factorInput).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
