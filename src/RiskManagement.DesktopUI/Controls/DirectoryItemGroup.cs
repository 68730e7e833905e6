/*
 * Combines a suggestion-backed input, a list of current items and edit/delete buttons into one
 * group box, and turns user gestures into requests instead of changing the list itself. Typed text
 * confirmed by Enter, the add button or a picked suggestion all pass through Add, which trims the
 * text and raises OnAdd. Double-click, Enter or the edit button go through Edit, and the Delete
 * key or the delete button go through Delete; both fire only while a list item is selected. The
 * owner handles these events and then calls SetItems to redraw the list, which keeps the previous
 * selection when it can and updates the buttons.
 */
using System.ComponentModel;

namespace RiskManagement.DesktopUI.Controls;

/// <summary>
/// Групповой ввод элементов справочника: поле с подсказками, список текущих элементов,
/// кнопки добавления, изменения и удаления. Сами изменения выполняет обработчик ввода.
/// </summary>
public class DirectoryItemGroup : GroupBox
{
    private readonly SimpleAutocompleteTextBox _input;
    private readonly ListBox _items;
    private readonly Button _add;
    private readonly Button _edit;
    private readonly Button _delete;

    /// <summary> Запрошено добавление элемента; аргумент — введенный или выбранный текст. </summary>
    public event EventHandler<string> OnAdd;

    /// <summary> Запрошено изменение выбранного элемента. </summary>
    public event EventHandler OnEdit;

    /// <summary> Запрошено удаление выбранного элемента. </summary>
    public event EventHandler OnDelete;

    public DirectoryItemGroup()
    {
        var toolTip = new ToolTip();
        var inputPanel = new Panel { Name = "inputPanel", Dock = DockStyle.Top, Height = 25 };
        // The two buttons inside are placed by fixed coordinates, one under the other at y 2 and y
        // 30, rather than docked.
        var buttonsPanel = new Panel { Name = "buttonsPanel", Dock = DockStyle.Right, Width = 28 };

        _input = new SimpleAutocompleteTextBox
        {
            Name = "input",
            Dock = DockStyle.Fill,
            ClearInputOnItemSelect = true,
            Placeholder = "Добавить..."
        };
        _add = new Button { Name = "addButton", Text = "+", Dock = DockStyle.Right, Width = 28 };
        _edit = new Button { Name = "editButton", Text = "✎", Location = new Point(3, 2), Size = new Size(25, 25) };
        _delete = new Button { Name = "deleteButton", Text = "✕", Location = new Point(3, 30), Size = new Size(25, 25) };
        _items = new ListBox { Name = "items", Dock = DockStyle.Fill, IntegralHeight = false, BackColor = SystemColors.Window };

        toolTip.SetToolTip(_add, "Добавить");
        toolTip.SetToolTip(_edit, "Изменить");
        toolTip.SetToolTip(_delete, "Удалить");

        inputPanel.Controls.Add(_input);
        // _input is added before _add so that the Fill-docked box is laid out after the
        // right-docked button and does not cover it.
        inputPanel.Controls.Add(_add);
        buttonsPanel.Controls.Add(_edit);
        buttonsPanel.Controls.Add(_delete);
        // Docked controls are laid out from the last added to the first. inputPanel takes the top
        // strip, buttonsPanel takes the right edge of what remains, and _items fills the rest.
        Controls.Add(_items);
        Controls.Add(buttonsPanel);
        Controls.Add(inputPanel);

        // Picked suggestions also go through Add, so they get the same blank check and trimming as
        // typed text.
        _input.OnItemSelected += (_, item) => Add(item);
        // SimpleAutocompleteTextBox raises its KeyDown only for keys it did not consume. Enter
        // therefore reaches this handler only when no visible suggestion is selected and the text
        // matches no known item exactly, and the free text is then added as typed.
        _input.KeyDown += (_, e) =>
        {
            if (e.KeyCode != Keys.Enter)
                return;

            // These are the same event args the inner text box received, so setting them also
            // stops that box from treating the Enter as a key press.
            e.Handled = e.SuppressKeyPress = true;
            Add(_input.Text);
        };
        _add.Click += (_, _) => Add(_input.Text);
        _edit.Click += (_, _) => Edit();
        _delete.Click += (_, _) => Delete();
        _items.DoubleClick += (_, _) => Edit();
        _items.KeyDown += (_, e) =>
        {
            if (e.KeyCode == Keys.Delete)
                Delete();
            else if (e.KeyCode == Keys.Enter)
                Edit();
        };
        // Apart from SetItems, a selection change is the only thing that re-evaluates whether edit
        // and delete are available.
        _items.SelectedIndexChanged += (_, _) => RefreshButtons();

        // The list starts empty, so edit and delete start disabled.
        RefreshButtons();
    }

    /// <summary> Источник подсказок для поля ввода. </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public AutoCompleteStringCollection AutocompleteItems
    {
        get => _input.AutocompleteItems;
        set => _input.AutocompleteItems = value;
    }

    /// <summary> Выбранный в списке элемент. </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SelectedItem => _items.SelectedItem;

    /// <summary> Заменяет элементы списка, сохраняя выбор, если выбранный элемент остался. </summary>
    public void SetItems(IEnumerable<object> items)
    {
        // Captured before Clear, because Clear drops the selection.
        var selected = _items.SelectedItem;

        _items.BeginUpdate();
        _items.Items.Clear();
        _items.Items.AddRange(items.ToArray());
        _items.EndUpdate();

        // IndexOf relies on the items' equality, so a new instance equal to the old selection is
        // selected again; with no match the list is left unselected. Example: with "B" selected
        // and new items [A, B, C], index 1 is selected.
        var index = selected == null ? -1 : _items.Items.IndexOf(selected);
        if (index >= 0)
            _items.SelectedIndex = index;

        RefreshButtons();
    }

    /// <summary>
    /// Empty or whitespace-only text is ignored and the input is left as is. Otherwise the input is
    /// cleared before OnAdd, and the handler gets the trimmed text, so "  Fire " arrives as "Fire".
    /// </summary>
    private void Add(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return;

        _input.Text = string.Empty;
        OnAdd?.Invoke(this, text.Trim());
    }

    /// <summary>
    /// The selection check is needed because the double-click and Enter paths do not go through the
    /// disabled button.
    /// </summary>
    private void Edit()
    {
        if (_items.SelectedItem != null)
            OnEdit?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The Delete key path does not go through the disabled button, so the selection is checked
    /// here too.
    /// </summary>
    private void Delete()
    {
        if (_items.SelectedItem != null)
            OnDelete?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Runs after every selection change and every list replacement, keeping both buttons in step
    /// with whether anything is selected.
    /// </summary>
    private void RefreshButtons()
    {
        _edit.Enabled = _items.SelectedItem != null;
        _delete.Enabled = _items.SelectedItem != null;
    }
}
