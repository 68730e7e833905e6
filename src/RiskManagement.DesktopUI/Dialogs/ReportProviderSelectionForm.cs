/*
 * Lets the user pick one report provider from a drop-down and remembers the choice in session
 * options. The constructor lists the providers sorted by name and preselects the one whose Id
 * matches the saved ReportProviderGuid, or else the first. It then keeps Provider in step with the
 * combo box. OK writes the selected Id back to the options before closing, while Cancel closes
 * without saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Awesome.Net.WritableOptions;
using RiskManagement.Application.Interfaces.Options;
using RiskManagement.Reporting.Interfaces.Abstractions;

namespace RiskManagement.DesktopUI.Dialogs;

public class ReportProviderSelectionForm : Form
{
    private readonly IReadOnlyCollection<IReportProvider> _providers;
    private readonly IWritableOptions<SessionOptions> _sessionOptions;

    private IContainer components;
    private Label label1;
    private ComboBox providers;
    private Button cancel;
    private Button ok;

    public IReportProvider Provider { get; private set; }

    public ReportProviderSelectionForm(IReadOnlyCollection<IReportProvider> providers, IWritableOptions<SessionOptions> sessionOptions)
    {
        InitializeComponent();
        _providers = providers;
        _sessionOptions = sessionOptions;

        // FillInput runs before InitHandlers attaches the selection handler, so the initial
        // selection does not update Provider through it; FillInput sets Provider itself.
        FillInput();
        InitHandlers();
    }

    private void InitHandlers()
    {
        // The cast holds because FillInput adds only ReportProviderWrapper items to the list.
        providers.SelectedValueChanged += (_, _) => Provider = ((ReportProviderWrapper)providers.SelectedItem)!.Provider;
    }

    private void FillInput()
    {
        // Sorting by Name fixes the order, so index 0, the fallback choice, is the alphabetically
        // first provider.
        var wrappers = _providers
            .OrderBy(o => o.Name)
            .Select(o => new ReportProviderWrapper(o))
            .ToArray();

        providers.Items.AddRange(wrappers);

        var previouslySelectedProviderGuidStr = _sessionOptions?.Value?.ReportProviderGuid;
        if (!string.IsNullOrWhiteSpace(previouslySelectedProviderGuidStr))
        {
            var previouslySelectedProviderGuid = Guid.Parse(previouslySelectedProviderGuidStr);
            // If the saved Id matches no provider, the first wrapper is used; e.g. a saved Id of a
            // provider no longer passed in selects the alphabetically first one.
            var previouslySelectedProvider = wrappers.FirstOrDefault(o => o.Provider.Id.Equals(previouslySelectedProviderGuid)) ?? wrappers[0];

            if (previouslySelectedProvider != null)
            {
                providers.SelectedItem = previouslySelectedProvider;
                Provider = previouslySelectedProvider.Provider;
            }
        }
        else
        {
            providers.SelectedIndex = 0;
            Provider = wrappers[0].Provider;
        }
    }

    private void ok_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Guid? selectedProviderGuid = (providers.SelectedItem as ReportProviderWrapper)?.Provider.Id;
        // An empty string is stored when nothing is selected, and FillInput treats that like
        // having no saved choice, selecting index 0.
        _sessionOptions.Update(o => o.ReportProviderGuid = selectedProviderGuid?.ToString() ?? string.Empty, true);
        Close();
    }

    private void cancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        label1 = new Label();
        providers = new ComboBox();
        cancel = new Button();
        ok = new Button();
        SuspendLayout();
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(12, 20);
        label1.Name = "label1";
        label1.Size = new Size(142, 15);
        label1.TabIndex = 0;
        label1.Text = "Доступные поставщики:";
        // 
        // providers
        // 
        providers.DropDownStyle = ComboBoxStyle.DropDownList;
        providers.FormattingEnabled = true;
        providers.Location = new Point(12, 38);
        providers.Name = "providers";
        providers.Size = new Size(349, 23);
        providers.TabIndex = 1;
        // 
        // cancel
        // 
        cancel.DialogResult = DialogResult.Cancel;
        cancel.Location = new Point(286, 86);
        cancel.Name = "cancel";
        cancel.Size = new Size(75, 23);
        cancel.TabIndex = 6;
        cancel.Text = "Отмена";
        cancel.UseVisualStyleBackColor = true;
        cancel.Click += cancel_Click;
        // 
        // ok
        // 
        ok.DialogResult = DialogResult.OK;
        ok.Location = new Point(205, 86);
        ok.Name = "ok";
        ok.Size = new Size(75, 23);
        ok.TabIndex = 5;
        ok.Text = "OK";
        ok.UseVisualStyleBackColor = true;
        ok.Click += ok_Click;
        // 
        // ReportProviderSelectionForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(373, 119);
        Controls.Add(cancel);
        Controls.Add(ok);
        Controls.Add(providers);
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ReportProviderSelectionForm";
        SizeGripStyle = SizeGripStyle.Hide;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Выбор поставщика отчётов";
        TopMost = true;
        ResumeLayout(false);
        PerformLayout();
    }

    private class ReportProviderWrapper
    {
        public IReportProvider Provider { get; }
        
        public ReportProviderWrapper(IReportProvider provider)
        {
            Provider = provider;
        }

        /// <summary>
        /// The ComboBox shows each item through ToString, so the list displays provider names.
        /// </summary>
        public override string ToString()
        {
            return Provider.Name;
        }
    }
}
