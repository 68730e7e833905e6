/*
 * Shows the buffer's items in a checked list and lets the user choose which to insert; the owner
 * reads CheckedItems after an OK result. The select-all box both drives and mirrors the row
 * checks. Its CheckedChanged handler checks or clears every row, while each row's ItemCheck
 * recomputes the box's three-state value, and _omitMassCheckBoxEvents stops that recomputation
 * from feeding back. Clearing calls the supplied callback and empties the list, leaving the dialog
 * open.
 */
using System.ComponentModel;

namespace RiskManagement.DesktopUI.Dialogs;

/// <summary>
/// Выбор элементов буфера обмена для вставки.
/// </summary>
public class BufferForm : Form
{
    private readonly Action _clearBuffer;
    /// <summary>
    /// True while RefreshUiAvailability sets checkAll's state, so that change is not taken as a
    /// user click that would recheck every row.
    /// </summary>
    private bool _omitMassCheckBoxEvents;

    /// <summary> Отмеченные элементы. </summary>
    public IEnumerable<object> CheckedItems => itemsList.CheckedItems.Cast<object>().ToArray();

    /// <param name="items">Элементы буфера.</param>
    /// <param name="clearBuffer">Очистка буфера.</param>
    public BufferForm(IEnumerable<object> items, Action clearBuffer)
    {
        InitializeComponent();
        _clearBuffer = clearBuffer;

        // Rows start unchecked.
        itemsList.Items.AddRange(items.ToArray());

        checkAll.CheckedChanged += (_, _) =>
        {
            if (_omitMassCheckBoxEvents)
                return;

            var check = checkAll.Checked;
            // Each SetItemChecked raises ItemCheck, which recalculates the state while the loop is
            // still running; the final call after the loop settles it.
            for (var i = 0; i < itemsList.Items.Count; i++)
                itemsList.SetItemChecked(i, check);

            RefreshUiAvailability();
        };
        itemsList.ItemCheck += (_, e) =>
        {
            // Событие приходит до смены отметки
            var change = e.NewValue == CheckState.Checked ? 1 : -1;
            // CheckedItems still holds the old count, so the pending change is passed in. Checking
            // the third of 3 rows gives 2 + 1 = 3, and the box becomes Checked; an event that
            // changes nothing passes 0.
            RefreshUiAvailability(e.NewValue == e.CurrentValue ? 0 : change);
        };

        RefreshUiAvailability();
    }

    private void RefreshUiAvailability(int pendingChange = 0)
    {
        var checkedCount = itemsList.CheckedItems.Count + pendingChange;
        var totalCount = itemsList.Items.Count;

        _omitMassCheckBoxEvents = true;
        // The state is Unchecked at 0, Checked when every row is checked, and Indeterminate in
        // between. An empty list has both counts at 0 and gives Unchecked.
        checkAll.CheckState = checkedCount == 0
            ? CheckState.Unchecked
            : checkedCount == totalCount ? CheckState.Checked : CheckState.Indeterminate;
        _omitMassCheckBoxEvents = false;

        checkAll.Enabled = totalCount > 0;
        // OK needs at least one checked row; clear and select-all need at least one row.
        okButton.Enabled = checkedCount > 0;
        clearButton.Enabled = totalCount > 0;
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void clearButton_Click(object sender, EventArgs e)
    {
        // The dialog stays open with OK, clear and select-all disabled.
        _clearBuffer?.Invoke();
        itemsList.Items.Clear();
        RefreshUiAvailability();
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
    private CheckBox checkAll;
    private CheckedListBox itemsList;
    private Button clearButton;
    private Button okButton;
    private Button cancelButton;

    private void InitializeComponent()
    {
        checkAll = new CheckBox();
        itemsList = new CheckedListBox();
        clearButton = new Button();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();
        // 
        // checkAll
        // 
        checkAll.AutoSize = true;
        checkAll.Location = new Point(12, 12);
        checkAll.Name = "checkAll";
        checkAll.TabIndex = 0;
        checkAll.Text = "Выбрать все";
        checkAll.UseVisualStyleBackColor = true;
        // 
        // itemsList
        // 
        itemsList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        itemsList.CheckOnClick = true;
        itemsList.FormattingEnabled = true;
        itemsList.IntegralHeight = false;
        itemsList.Location = new Point(12, 36);
        itemsList.Name = "itemsList";
        itemsList.Size = new Size(460, 280);
        itemsList.TabIndex = 1;
        // 
        // clearButton
        // 
        clearButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        clearButton.Location = new Point(12, 326);
        clearButton.Name = "clearButton";
        clearButton.Size = new Size(120, 23);
        clearButton.TabIndex = 2;
        clearButton.Text = "Очистить буфер";
        clearButton.UseVisualStyleBackColor = true;
        clearButton.Click += clearButton_Click;
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Location = new Point(316, 326);
        okButton.Name = "okButton";
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 3;
        okButton.Text = "Вставить";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += okButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(397, 326);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 4;
        cancelButton.Text = "Отмена";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // BufferForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(484, 361);
        Controls.Add(checkAll);
        Controls.Add(itemsList);
        Controls.Add(clearButton);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        MinimizeBox = false;
        Name = "BufferForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Буфер обмена";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
