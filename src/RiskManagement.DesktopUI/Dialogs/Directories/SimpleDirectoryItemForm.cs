/*
 * Edits the single Value of a directory item in place. OK is enabled only while the text is
 * non-blank, and it stores the trimmed text into the object passed to SetItem.
 */
using System.ComponentModel;
using DirectoryItem = RiskManagement.Entities.Directory.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Directories;

/// <summary>
/// Ввод значения простого элемента справочника. Изменяет переданный элемент.
/// </summary>
public class SimpleDirectoryItemForm : Form
{
    private DirectoryItem _item;

    public SimpleDirectoryItemForm()
    {
        InitializeComponent();
        RefreshUiAvailability();
    }

    public void SetItem(DirectoryItem item)
    {
        _item = item;
        // A null item shows an empty box.
        valueTextBox.Text = item?.Value ?? string.Empty;
    }

    public T GetResult<T>() where T : class => _item as T;

    private void RefreshUiAvailability()
    {
        okButton.Enabled = !string.IsNullOrWhiteSpace(valueTextBox.Text);
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        // Input such as " abc " is stored as "abc". The blank check in RefreshUiAvailability means
        // the trimmed result is never empty.
        _item.Value = valueTextBox.Text.Trim();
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
    private Button okButton;
    private Button cancelButton;

    private void InitializeComponent()
    {
        valueLabel = new Label();
        valueTextBox = new TextBox();
        okButton = new Button();
        cancelButton = new Button();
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
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Location = new Point(316, 50);
        okButton.Name = "okButton";
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 1;
        okButton.Text = "ОК";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += okButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(397, 50);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 2;
        cancelButton.Text = "Отмена";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // SimpleDirectoryItemForm
        // 
        AcceptButton = okButton;
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(484, 85);
        Controls.Add(valueLabel);
        Controls.Add(valueTextBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "SimpleDirectoryItemForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Элемент справочника";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
