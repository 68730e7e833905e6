/*
 * Applies a typed periodicity and/or responsible value to a checked set of a company's measures,
 * and can do so several times before the dialog closes. The constructor wraps each measure in
 * MeasureItem for display and loads suggestions from the current company. It hooks the select-all
 * box, the list and both combo boxes to RefreshUiAvailability, which keeps the counter, the
 * select-all state and the apply button in step. apply_Click writes the non-blank values onto the
 * measures and passes them to the supplied callback. On success it records them in Measures, then
 * refreshes the item labels and the suggestions.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using RiskManagement.Application.Interfaces;
using RiskManagement.DesktopUI.Extensions;
using RiskManagement.Entities.Company.Wrappers;

namespace RiskManagement.DesktopUI.Dialogs.Tools;

/// <summary>
/// Пакетное задание периодичности и ответственных для мероприятий организации.
/// </summary>
public class MeasureParametersBatchAssignForm : Form
{
    private readonly IUiProvider _uiProvider;
    private readonly IInfrastructureProvider _infrastructureProvider;
    /// <summary>
    /// Receives the selected measures after each apply. Any exception it throws is logged and shown
    /// to the user, not rethrown.
    /// </summary>
    private readonly Func<IReadOnlyCollection<MeasureWrapper>, Task> _handleApply;
    /// <summary>
    /// Collects measures across successful applies without duplicates, and decides the dialog
    /// result on close.
    /// </summary>
    private readonly List<MeasureWrapper> _changedMeasures = new();
    /// <summary>
    /// Suppresses the select-all handler while RefreshUiAvailability sets that box's state, so the
    /// update does not re-check or clear every item.
    /// </summary>
    private bool _omitMassCheckBoxEvents;

    /// <summary> Мероприятия, параметры которых были изменены. </summary>
    public IReadOnlyCollection<MeasureWrapper> Measures => _changedMeasures;

    /// <param name="uiProvider">Объект для работы с пользовательским интерфейсом.</param>
    /// <param name="infrastructureProvider">Инфраструктура (журнал).</param>
    /// <param name="uniqueMeasures">Различные мероприятия организации.</param>
    /// <param name="handleApply">Применение изменений к организации.</param>
    public MeasureParametersBatchAssignForm(IUiProvider uiProvider,
        IInfrastructureProvider infrastructureProvider,
        IReadOnlyCollection<MeasureWrapper> uniqueMeasures,
        Func<IReadOnlyCollection<MeasureWrapper>, Task> handleApply)
    {
        InitializeComponent();
        _uiProvider = uiProvider;
        _infrastructureProvider = infrastructureProvider;
        _handleApply = handleApply;

        measures.Items.AddRange(uniqueMeasures.Select(o => new MeasureItem(o)).Cast<object>().ToArray());
        FillSuggestions();

        checkMeasures.CheckedChanged += (_, _) =>
        {
            if (_omitMassCheckBoxEvents)
                return;

            var check = checkMeasures.Checked;
            for (var i = 0; i < measures.Items.Count; i++)
                measures.SetItemChecked(i, check);
        };
        // ItemCheck fires before CheckedItems changes, so the pending +1 or -1 is passed on. For
        // example, 2 checked plus one being checked counts as 3.
        measures.ItemCheck += (_, e) =>
            RefreshUiAvailability(e.NewValue == e.CurrentValue ? 0 : e.NewValue == CheckState.Checked ? 1 : -1);
        periodicity.TextChanged += (_, _) => RefreshUiAvailability();
        responsible.TextChanged += (_, _) => RefreshUiAvailability();

        RefreshUiAvailability();
    }

    private void FillSuggestions()
    {
        var company = _uiProvider.Company;

        periodicity.Items.Clear();
        responsible.Items.Clear();
        // With no company loaded, both suggestion lists stay empty.
        if (company == null)
            return;

        // Both lists come from the same extension method; the key decides which measure field is
        // collected.
        periodicity.Items.AddRange(company.GetPeriodicities(Constants.Measures.Periodicities).Cast<object>().ToArray());
        responsible.Items.AddRange(company.GetPeriodicities(Constants.Measures.Responsibles).Cast<object>().ToArray());
    }

    private void RefreshUiAvailability(int pendingChange = 0)
    {
        var checkedCount = measures.CheckedItems.Count + pendingChange;
        var totalCount = measures.Items.Count;

        _omitMassCheckBoxEvents = true;
        checkMeasures.CheckState = checkedCount == 0
            ? CheckState.Unchecked
            : checkedCount == totalCount ? CheckState.Checked : CheckState.Indeterminate;
        _omitMassCheckBoxEvents = false;

        selectionIndicator.Text = $"Выбрано {checkedCount} из {totalCount}";
        // Apply needs at least one checked measure and at least one non-blank field.
        apply.Enabled = checkedCount > 0
                        && (!string.IsNullOrWhiteSpace(periodicity.Text) || !string.IsNullOrWhiteSpace(responsible.Text));
    }

    private async void apply_Click(object sender, EventArgs e)
    {
        var selected = measures.CheckedItems.Cast<MeasureItem>().Select(o => o.Measure).ToArray();
        var newPeriodicity = periodicity.Text.Trim();
        var newResponsible = responsible.Text.Trim();

        if (!_uiProvider.Ask($"Задать непустые параметры для выбранных мероприятий ({selected.Length})?"))
            return;

        foreach (var measure in selected)
        {
            // A blank field leaves that parameter unchanged, so either value can be set alone. The
            // values are written onto the wrappers before the callback runs and stay there even if
            // it throws.
            if (newPeriodicity.Length > 0)
                measure.Periodicity = newPeriodicity;
            if (newResponsible.Length > 0)
                measure.Responsible = newResponsible;
        }

        // The form is disabled while the callback runs, so no second apply or close can start
        // during the await.
        Enabled = false;
        try
        {
            await _handleApply(selected);
            // Reached only when the callback succeeds. Contains skips measures already recorded by
            // an earlier apply.
            _changedMeasures.AddRange(selected.Where(o => !_changedMeasures.Contains(o)));
        }
        catch (Exception exception)
        {
            _infrastructureProvider.Logger.LogError(exception, "An error while batch measure parameters assigning");
            _uiProvider.Error("Произошла непредвиденная ошибка");
        }
        finally
        {
            Enabled = true;
        }

        // Обновление подписей и подсказок
        for (var i = 0; i < measures.Items.Count; i++)
        {
            var isChecked = measures.GetItemChecked(i);
            // Assigning an item to itself makes the list redraw its text from MeasureItem.ToString
            // with the new values. The check state is saved before the assignment and restored
            // after it.
            measures.Items[i] = measures.Items[i];
            measures.SetItemChecked(i, isChecked);
        }
        // Rebuilt so that newly entered values appear among the combo box suggestions.
        FillSuggestions();
    }

    private void close_Click(object sender, EventArgs e)
    {
        // Returns OK if at least one apply succeeded during the dialog's lifetime, even if later
        // applies failed.
        DialogResult = _changedMeasures.Any() ? DialogResult.OK : DialogResult.Cancel;
        Close();
    }

    private class MeasureItem
    {
        public MeasureItem(MeasureWrapper measure) => Measure = measure;

        public MeasureWrapper Measure { get; }

        /// <summary>
        /// Missing values are shown as a dash.
        /// </summary>
        public override string ToString() =>
            $"{Measure.Value} (периодичность: {Measure.Periodicity ?? "—"}; ответственные: {Measure.Responsible ?? "—"})";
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
    private GroupBox groupBox1;
    private CheckBox checkMeasures;
    private CheckedListBox measures;
    private Label selectionIndicator;
    private Label label1;
    private ComboBox periodicity;
    private Label label2;
    private ComboBox responsible;
    private Button apply;
    private Button close;

    private void InitializeComponent()
    {
        groupBox1 = new GroupBox();
        checkMeasures = new CheckBox();
        measures = new CheckedListBox();
        selectionIndicator = new Label();
        label1 = new Label();
        periodicity = new ComboBox();
        label2 = new Label();
        responsible = new ComboBox();
        apply = new Button();
        close = new Button();
        groupBox1.SuspendLayout();
        SuspendLayout();
        // 
        // groupBox1
        // 
        groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        groupBox1.Controls.Add(measures);
        groupBox1.Controls.Add(selectionIndicator);
        groupBox1.Controls.Add(checkMeasures);
        groupBox1.Location = new Point(12, 12);
        groupBox1.Name = "groupBox1";
        groupBox1.Size = new Size(760, 330);
        groupBox1.TabIndex = 0;
        groupBox1.TabStop = false;
        groupBox1.Text = "Мероприятия организации";
        // 
        // checkMeasures
        // 
        checkMeasures.Dock = DockStyle.Top;
        checkMeasures.Name = "checkMeasures";
        checkMeasures.TabIndex = 0;
        checkMeasures.Text = "Выбрать все";
        checkMeasures.ThreeState = false;
        checkMeasures.UseVisualStyleBackColor = true;
        // 
        // measures
        // 
        measures.CheckOnClick = true;
        measures.Dock = DockStyle.Fill;
        measures.FormattingEnabled = true;
        measures.IntegralHeight = false;
        measures.Name = "measures";
        measures.TabIndex = 1;
        // 
        // selectionIndicator
        // 
        selectionIndicator.Dock = DockStyle.Bottom;
        selectionIndicator.Name = "selectionIndicator";
        selectionIndicator.Size = new Size(100, 20);
        selectionIndicator.Text = "Выбрано";
        // 
        // label1
        // 
        label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        label1.AutoSize = true;
        label1.Location = new Point(12, 355);
        label1.Name = "label1";
        label1.Text = "Периодичность";
        // 
        // periodicity
        // 
        periodicity.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        periodicity.Location = new Point(120, 352);
        periodicity.Name = "periodicity";
        periodicity.Size = new Size(652, 23);
        periodicity.TabIndex = 1;
        // 
        // label2
        // 
        label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        label2.AutoSize = true;
        label2.Location = new Point(12, 384);
        label2.Name = "label2";
        label2.Text = "Ответственные";
        // 
        // responsible
        // 
        responsible.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        responsible.Location = new Point(120, 381);
        responsible.Name = "responsible";
        responsible.Size = new Size(652, 23);
        responsible.TabIndex = 2;
        // 
        // apply
        // 
        apply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        apply.Location = new Point(616, 416);
        apply.Name = "apply";
        apply.Size = new Size(75, 23);
        apply.TabIndex = 3;
        apply.Text = "Применить";
        apply.UseVisualStyleBackColor = true;
        apply.Click += apply_Click;
        // 
        // close
        // 
        close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        close.Location = new Point(697, 416);
        close.Name = "close";
        close.Size = new Size(75, 23);
        close.TabIndex = 4;
        close.Text = "Закрыть";
        close.UseVisualStyleBackColor = true;
        close.Click += close_Click;
        // 
        // MeasureParametersBatchAssignForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(784, 451);
        Controls.Add(groupBox1);
        Controls.Add(label1);
        Controls.Add(periodicity);
        Controls.Add(label2);
        Controls.Add(responsible);
        Controls.Add(apply);
        Controls.Add(close);
        MinimizeBox = false;
        Name = "MeasureParametersBatchAssignForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Параметры мероприятий";
        groupBox1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
