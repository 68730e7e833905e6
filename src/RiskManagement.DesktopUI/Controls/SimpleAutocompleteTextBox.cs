/*
 * Wraps a text box with a gray placeholder label and a pop-up list of matches. The list is hosted
 * on the parent form rather than inside this control, so it can extend past the control's bounds.
 * Each user edit refreshes the matches from a cached array copied from the assigned
 * AutoCompleteStringCollection; the copy is renewed lazily after the collection reports a change,
 * which may come from another thread. Picking a match by mouse, by Enter or through SelectItem
 * writes it into the box with refreshing suppressed, raises OnItemSelected and can then clear the
 * box. Keys the control does not consume are passed on through its own KeyDown event.
 */
using System.ComponentModel;

namespace RiskManagement.DesktopUI.Controls;

/// <summary>
/// Поле ввода с собственным списком подсказок (автозаполнение TextBox в Mono не работает)
/// и подсказкой-заполнителем для пустого поля.
/// </summary>
public class SimpleAutocompleteTextBox : UserControl
{
    /// <summary>
    /// Upper limit on the matches computed for one query.
    /// </summary>
    private const int MAX_SUGGESTIONS = 100;
    /// <summary>
    /// Caps the pop-up height: with 15 matches, 10 rows are shown and the rest scroll.
    /// </summary>
    private const int MAX_VISIBLE_SUGGESTIONS = 10;

    private readonly TextBox _input;
    private readonly Label _placeholder;
    private readonly ListBox _suggestions;

    private AutoCompleteStringCollection _autocompleteItems;
    /// <summary>
    /// Snapshot of the source used for matching. It is replaced as a whole array, never changed in
    /// place.
    /// </summary>
    private string[] _items = Array.Empty<string>();
    /// <summary>
    /// Set by the change handler, which may run off the UI thread, and cleared when GetItems takes
    /// a fresh snapshot. It is volatile so the UI thread sees the write.
    /// </summary>
    private volatile bool _itemsChanged;
    /// <summary>
    /// True while this code itself writes _input.Text, so the TextChanged that results does not
    /// reopen the suggestion list.
    /// </summary>
    private bool _omitTextChanged;

    /// <summary> Пользователь выбрал подсказку; аргумент — текст подсказки. </summary>
    public event EventHandler<string> OnItemSelected;

    public SimpleAutocompleteTextBox()
    {
        _input = new TextBox { Name = "textBox", Dock = DockStyle.Fill };
        _placeholder = new Label
        {
            Name = "placeholder",
            AutoSize = true,
            ForeColor = SystemColors.GrayText,
            BackColor = SystemColors.Window,
            Location = new Point(3, 3),
            Cursor = Cursors.IBeam
        };
        // Not added to Controls here; RefreshSuggestions moves the list onto the form the first
        // time it is shown.
        _suggestions = new ListBox
        {
            Name = "suggestions",
            IntegralHeight = false,
            TabStop = false,
            Visible = false
        };

        Controls.Add(_input);
        Controls.Add(_placeholder);
        // The label sits over the text box at (3,3) and must be above it in z-order to be visible.
        _placeholder.BringToFront();

        _input.TextChanged += Input_TextChanged;
        _input.KeyDown += Input_KeyDown;
        _input.GotFocus += (_, _) => UpdatePlaceholder();
        // The hide check is posted so it runs after the focus change has finished. The list then
        // stays open when focus has moved into the list itself and is hidden otherwise.
        // IsHandleCreated is checked because BeginInvoke needs a window handle.
        _input.LostFocus += (_, _) =>
        {
            UpdatePlaceholder();
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(() =>
                {
                    if (!_suggestions.Focused && !_input.Focused)
                        HideSuggestions();
                }));
            }
        };
        _placeholder.Click += (_, _) => _input.Focus();
        _suggestions.MouseUp += (_, e) =>
        {
            // A click below the last row gives a negative index and is ignored.
            var index = _suggestions.IndexFromPoint(e.Location);
            if (index >= 0)
                SelectItem((string)_suggestions.Items[index]);
        };
        _suggestions.KeyDown += (_, e) =>
        {
            if (e.KeyCode == Keys.Enter && _suggestions.SelectedItem is string item)
                SelectItem(item);
            else if (e.KeyCode == Keys.Escape)
                HideSuggestions();
        };
    }

    /// <summary> Очищать ли поле после выбора подсказки (иначе в нем остается текст подсказки). </summary>
    [DefaultValue(true)]
    public bool ClearInputOnItemSelect { get; set; } = true;

    /// <summary> Текст, показываемый серым в пустом поле. </summary>
    [DefaultValue(null)]
    public string Placeholder
    {
        get => _placeholder.Text;
        set
        {
            _placeholder.Text = value;
            UpdatePlaceholder();
        }
    }

    /// <summary> Источник подсказок. Может пополняться из другого потока. </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public AutoCompleteStringCollection AutocompleteItems
    {
        get => _autocompleteItems;
        set
        {
            // Unsubscribes from the previous collection first, so a replaced source can no longer
            // mark this control's cache as stale.
            if (_autocompleteItems != null)
                _autocompleteItems.CollectionChanged -= AutocompleteItems_CollectionChanged;

            _autocompleteItems = value;
            // Makes the next GetItems copy the new source rather than reuse the old snapshot.
            _itemsChanged = true;

            if (_autocompleteItems != null)
                _autocompleteItems.CollectionChanged += AutocompleteItems_CollectionChanged;
        }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override string Text
    {
        // _input is assigned in the constructor body, so any access before that point finds it
        // null.
        get => _input?.Text ?? string.Empty;
        set
        {
            if (_input == null)
                return;

            // Text set from code is written with refreshing suppressed, and the list is then
            // hidden explicitly, so setting Text never opens suggestions. The caret is moved to
            // the end of the text.
            _omitTextChanged = true;
            try
            {
                _input.Text = value ?? string.Empty;
                _input.SelectionStart = _input.Text.Length;
            }
            finally
            {
                _omitTextChanged = false;
            }

            HideSuggestions();
            UpdatePlaceholder();
        }
    }

    protected override Size DefaultSize => new Size(200, 23);

    /// <summary> Список подсказок, совпадающих с введенным текстом. </summary>
    public IReadOnlyList<string> GetSuggestions(string text)
    {
        // Blank input yields no matches, which makes RefreshSuggestions hide the list.
        if (string.IsNullOrWhiteSpace(text))
            return Array.Empty<string>();

        var sample = text.Trim();
        var items = GetItems();

        // Case-insensitive matches that start with the trimmed text come first, then those
        // containing it elsewhere, each group in source order. Distinct is case-sensitive and
        // keeps the first position of each item, and the result is capped at 100. Example: "re"
        // over [Fire, Red, Tree, red] gives [Red, red, Fire, Tree].
        return items.Where(o => o != null && o.StartsWith(sample, StringComparison.OrdinalIgnoreCase))
            .Concat(items.Where(o => o != null
                                     && !o.StartsWith(sample, StringComparison.OrdinalIgnoreCase)
                                     && o.IndexOf(sample, StringComparison.OrdinalIgnoreCase) >= 0))
            .Distinct()
            .Take(MAX_SUGGESTIONS)
            .ToArray();
    }

    /// <summary> Выбирает подсказку так же, как это делает пользователь. </summary>
    public void SelectItem(string item)
    {
        // Hidden first so that writing the text, with refreshing suppressed, leaves it closed.
        HideSuggestions();

        _omitTextChanged = true;
        try
        {
            _input.Text = item;
            _input.SelectionStart = item.Length;
        }
        finally
        {
            _omitTextChanged = false;
        }

        // Handlers see the item in the box. If ClearInputOnItemSelect is set, the Text setter
        // empties the box afterwards, again without showing suggestions.
        OnItemSelected?.Invoke(this, item);

        if (ClearInputOnItemSelect)
            Text = string.Empty;

        UpdatePlaceholder();
        // Puts focus back in the text box after a pick made by clicking the list.
        if (_input.CanFocus)
            _input.Focus();
    }

    /// <summary>
    /// Copies the source only when it is flagged as changed and otherwise reuses the last snapshot.
    /// The flag is cleared before copying, so a change that arrives during the copy sets it again
    /// and forces another copy next time.
    /// </summary>
    private string[] GetItems()
    {
        var source = _autocompleteItems;
        if (source == null)
            return Array.Empty<string>();

        if (_itemsChanged)
        {
            try
            {
                _itemsChanged = false;
                // Count is read before CopyTo. If the collection grows in between, CopyTo throws
                // ArgumentException and the previous snapshot stays in place.
                var items = new string[source.Count];
                source.CopyTo(items, 0);
                _items = items;
            }
            catch (ArgumentException)
            {
                // Коллекция пополняется в другом потоке: копия будет снята при следующем изменении
                _itemsChanged = true;
            }
        }

        return _items;
    }

    private void AutocompleteItems_CollectionChanged(object sender, CollectionChangeEventArgs e)
    {
        // Событие может прийти из фонового потока: в UI-поток передается только обновление списка
        _itemsChanged = true;

        // BeginInvoke needs a handle. Before the handle exists, a change only sets the flag and is
        // picked up by the next query.
        if (IsHandleCreated && !IsDisposed)
        {
            BeginInvoke(new Action(() =>
            {
                // An open list is recomputed against the new items; a hidden list stays hidden.
                if (_suggestions.Visible)
                    RefreshSuggestions();
            }));
        }
    }

    private void Input_TextChanged(object sender, EventArgs e)
    {
        // Raised as this control's own TextChanged for every change, including text set from code.
        OnTextChanged(e);
        UpdatePlaceholder();

        if (!_omitTextChanged)
            RefreshSuggestions();
    }

    private void Input_KeyDown(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            // Down moves the highlight one row and stops at the last row; with 10 rows, index 9
            // stays at 9. When the list is hidden, Down opens it instead if anything matches.
            case Keys.Down when _suggestions.Visible:
                _suggestions.SelectedIndex = Math.Min(_suggestions.SelectedIndex + 1, _suggestions.Items.Count - 1);
                e.Handled = e.SuppressKeyPress = true;
                return;

            case Keys.Down:
                RefreshSuggestions();
                e.Handled = e.SuppressKeyPress = true;
                return;

            case Keys.Up when _suggestions.Visible:
                // Up stops at the first row. With no selection (-1), Math.Max also lands on 0.
                _suggestions.SelectedIndex = Math.Max(_suggestions.SelectedIndex - 1, 0);
                e.Handled = e.SuppressKeyPress = true;
                return;

            case Keys.Escape when _suggestions.Visible:
                HideSuggestions();
                e.Handled = e.SuppressKeyPress = true;
                return;

            case Keys.Enter:
                // Enter prefers the highlighted suggestion. Otherwise it looks for a source item
                // equal to the trimmed text, ignoring case, and uses the source's spelling, so
                // "fire " selects "Fire". With no match the key falls through to OnKeyDown
                // unhandled.
                var item = _suggestions.Visible && _suggestions.SelectedItem is string selected
                    ? selected
                    : GetItems().FirstOrDefault(o => string.Equals(o, Text.Trim(), StringComparison.OrdinalIgnoreCase));

                if (item != null)
                {
                    e.Handled = e.SuppressKeyPress = true;
                    SelectItem(item);
                    return;
                }

                break;
        }

        // Only keys not consumed above reach this control's KeyDown subscribers.
        OnKeyDown(e);
    }

    private void RefreshSuggestions()
    {
        var suggestions = GetSuggestions(_input.Text);
        if (suggestions.Count == 0)
        {
            HideSuggestions();
            return;
        }

        // The list is hosted on the form so it can overlap sibling controls; without a form there
        // is nowhere to place it, so nothing is shown.
        var form = FindForm();
        if (form == null)
            return;

        _suggestions.BeginUpdate();
        _suggestions.Items.Clear();
        _suggestions.Items.AddRange(suggestions.Cast<object>().ToArray());
        // The first row is preselected, so Enter while the list is open picks the best match.
        _suggestions.SelectedIndex = 0;
        _suggestions.EndUpdate();

        // Moved onto the form the first time it is shown and again whenever this control ends up
        // on a different form.
        if (_suggestions.Parent != form)
        {
            _suggestions.Parent?.Controls.Remove(_suggestions);
            form.Controls.Add(_suggestions);
        }

        // Height is ItemHeight times the number of visible rows, plus 4. With ItemHeight 15 this
        // gives 49 for 3 matches and 154 for 25 matches.
        var height = _suggestions.ItemHeight * Math.Min(suggestions.Count, MAX_VISIBLE_SUGGESTIONS) + 4;
        // This control's top-left corner in the form's client coordinates; by default the list
        // opens just below it.
        var top = form.PointToClient(PointToScreen(Point.Empty));
        var location = new Point(top.X, top.Y + Height);
        // The list moves above the control only when it would run past the form's bottom and there
        // is room above; otherwise it stays below even if clipped.
        if (location.Y + height > form.ClientSize.Height && top.Y - height >= 0)
            location.Y = top.Y - height;

        // The list is at least 200 px wide and is shifted left to fit the form, but never past x =
        // 0. Example: form width 300 and a control at x 250 with width 100 give width 200 and x
        // 100.
        var width = Math.Max(Width, 200);
        location.X = Math.Max(0, Math.Min(location.X, form.ClientSize.Width - width));

        _suggestions.Bounds = new Rectangle(location, new Size(width, height));
        _suggestions.Visible = true;
        // Brought to the front so it draws over the form's other controls.
        _suggestions.BringToFront();
    }

    private void HideSuggestions()
    {
        if (_suggestions.Visible)
            _suggestions.Visible = false;
    }

    private void UpdatePlaceholder()
    {
        // Shown only when there is placeholder text, the box is empty and the box has no focus, so
        // it disappears as soon as the box is entered.
        _placeholder.Visible = !string.IsNullOrEmpty(_placeholder.Text)
                               && string.IsNullOrEmpty(_input.Text)
                               && !_input.Focused;
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        // The list lives on the form, so it is closed explicitly when this control is hidden.
        if (!Visible)
            HideSuggestions();
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        // Keeps the label's background in line with the gray shown by a disabled box.
        _placeholder.BackColor = Enabled ? SystemColors.Window : SystemColors.Control;
        if (!Enabled)
            HideSuggestions();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Setting AutocompleteItems to null unsubscribes from the source. The list has to be
            // removed from the form and disposed here because it is not one of this control's
            // children.
            AutocompleteItems = null;
            _suggestions.Parent?.Controls.Remove(_suggestions);
            _suggestions.Dispose();
        }

        base.Dispose(disposing);
    }
}
