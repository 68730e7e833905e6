/*
 * Edits a DangerFactor in place. SetItem has to be called before the form is shown: it loads the
 * text and a checklist of sources, and OK writes both back into the same object. The checklist
 * offers the union of the available sources and those already linked, so a linked source not among
 * the offered ones still appears, checked. OK is enabled only while the text is not blank.
 * GetResult returns the edited object cast to the requested type, or null if it is not one.
 */
using System.ComponentModel;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Directories;

/// <summary>
/// Ввод фактора опасности и выбор источников опасности, к которым он относится.
/// Изменяет переданный фактор.
/// </summary>
public class DangerFactorForm : Form
{
    /// <summary>
    /// Changed only when OK is pressed, so Cancel leaves the object as it was.
    /// </summary>
    private DangerFactor _item;

    public DangerFactorForm()
    {
        InitializeComponent();
        RefreshUiAvailability();
    }

    /// <param name="item">Изменяемый фактор опасности.</param>
    /// <param name="availableSources">Источники опасности, из которых можно выбирать.</param>
    public void SetItem(DangerFactor item, DangerSource[] availableSources)
    {
        _item = item;
        valueTextBox.Text = item.Value ?? string.Empty;

        sourcesList.Items.Clear();
        // Union drops duplicates by the sources' equality and lists the available sources first.
        // Each row is checked if that source is already linked.
        foreach (var source in availableSources.Union(item.DangerSources))
            sourcesList.Items.Add(source, item.DangerSources.Contains(source));
    }

    public T GetResult<T>() where T : class => _item as T;

    private void RefreshUiAvailability()
    {
        // Runs on every text change and once from the constructor.
        okButton.Enabled = !string.IsNullOrWhiteSpace(valueTextBox.Text);
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        // Blank text cannot reach this point because OK is disabled while the text is blank; the
        // stored text is trimmed.
        _item.Value = valueTextBox.Text.Trim();
        // The links are rebuilt from the checked rows alone, so unchecking every row leaves the
        // factor with no sources.
        _item.DangerSources.Clear();
        foreach (DangerSource source in sourcesList.CheckedItems)
            _item.DangerSources.Add(source);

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
    private GroupBox sourcesGroupBox;
    private CheckedListBox sourcesList;
    private Button okButton;
    private Button cancelButton;

    private void InitializeComponent()
    {
        valueLabel = new Label();
        valueTextBox = new TextBox();
        sourcesGroupBox = new GroupBox();
        sourcesList = new CheckedListBox();
        okButton = new Button();
        cancelButton = new Button();
        sourcesGroupBox.SuspendLayout();
        SuspendLayout();
        // 
        // valueLabel
        // 
        valueLabel.AutoSize = true;
        valueLabel.Location = new Point(12, 15);
        valueLabel.Name = "valueLabel";
        valueLabel.Text = "Фактор опасности";
        // 
        // valueTextBox
        // 
        valueTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        valueTextBox.Location = new Point(130, 12);
        valueTextBox.Name = "valueTextBox";
        valueTextBox.Size = new Size(342, 23);
        valueTextBox.TabIndex = 0;
        valueTextBox.TextChanged += (_, _) => RefreshUiAvailability();
        // 
        // sourcesGroupBox
        // 
        sourcesGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        sourcesGroupBox.Controls.Add(sourcesList);
        sourcesGroupBox.Location = new Point(12, 44);
        sourcesGroupBox.Name = "sourcesGroupBox";
        sourcesGroupBox.Size = new Size(460, 200);
        sourcesGroupBox.TabIndex = 1;
        sourcesGroupBox.TabStop = false;
        sourcesGroupBox.Text = "Источники опасности";
        // 
        // sourcesList
        // 
        sourcesList.CheckOnClick = true;
        sourcesList.Dock = DockStyle.Fill;
        sourcesList.FormattingEnabled = true;
        sourcesList.IntegralHeight = false;
        sourcesList.Name = "sourcesList";
        sourcesList.TabIndex = 0;
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Location = new Point(316, 254);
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
        cancelButton.Location = new Point(397, 254);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 3;
        cancelButton.Text = "Отмена";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // DangerFactorForm
        // 
        AcceptButton = okButton;
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(484, 289);
        Controls.Add(valueLabel);
        Controls.Add(valueTextBox);
        Controls.Add(sourcesGroupBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        MinimizeBox = false;
        Name = "DangerFactorForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Фактор опасности";
        sourcesGroupBox.ResumeLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
