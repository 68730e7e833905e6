/*
 * Copies danger entries from a sample professional standard onto a target one. The user picks the
 * sample and the target in autocomplete boxes, and each pick loads the entity from the repository.
 * The sample's dangers fill a checked list. The target list shows the target's own dangers
 * followed by every checked sample danger it lacks by Id. A master checkbox checks or clears all
 * sample items and mirrors their state after mouse clicks, with a flag to stop the two from
 * feeding each other. Apply replaces the target's Dangers with the shown list and exposes the
 * changed entity through ProfStandard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DesktopUI.Controls;
using RiskManagement.DesktopUI.Helpers;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DesktopUI.Dialogs.Tools;

public class AssignDangersBySampleForm : Form
{
    private readonly ISimpleDirectoryRepository<ProfStandardCode> _profStandardRepository;
    private ProfStandardCode _sourceProfStandard;

    private IContainer components;
    private SimpleAutocompleteTextBox sourceProfstandard;
    private SimpleAutocompleteTextBox targetProfstandard;
    private Button apply;
    private CheckedListBox sourceDangers;
    private GroupBox groupBox1;
    private GroupBox groupBox2;
    private ListBox targetDangers;
    private SplitContainer splitContainer;
    private Panel panel1;
    private Panel panel2;
    private CheckBox checkSourceDangers;

    public ProfStandardCode ProfStandard { get; private set; }

    public AssignDangersBySampleForm(ISimpleDirectoryRepository<ProfStandardCode> profStandardRepository, ProfStandardCode initialProfStandardCode)
    {
        InitializeComponent();
        // Runs before any standard is chosen, so the lists, master checkbox and Apply start
        // disabled; both selection handlers call it again after a successful pick.
        UpdateInputAvailability();

        // One collection of repository values serves both boxes, so sample and target offer the
        // same choices.
        var coll = new AutoCompleteStringCollection();
        coll.AddRange(profStandardRepository.GetValues().ToArray());

        splitContainer.Cursor = Cursors.Default;
        sourceProfstandard.ClearInputOnItemSelect = false;
        sourceProfstandard.AutocompleteItems = coll;
        targetProfstandard.ClearInputOnItemSelect = false;
        targetProfstandard.AutocompleteItems = coll;

        _profStandardRepository = profStandardRepository;

        if (initialProfStandardCode != null)
        {
            // A preset sample fills the source list, but the controls stay disabled until a
            // different target is chosen as well.
            _sourceProfStandard = initialProfStandardCode;
            sourceProfstandard.Text = _sourceProfStandard.ToString();
            FillSourceDangers(_sourceProfStandard.Dangers.ToArray());
        }
        
        InitHandlers();
    }

    private void InitHandlers()
    {
        bool omitItemCheckHandler = false;
        bool omitMassCheckBoxEvents = false;
        
        sourceProfstandard.OnItemSelected += (_, args) =>
        {
            // Cleared first so that an entry ProfStandardCode.FromString cannot parse leaves no
            // sample selected.
            _sourceProfStandard = null;
            var code = ProfStandardCode.FromString(args);
            if (code == null)
            {
                return;
            }

            _sourceProfStandard = _profStandardRepository.Get(code.Value.value);
            FillSourceDangers(_sourceProfStandard.Dangers.ToArray());
            if (ProfStandard != null)
            {
                // отмеченные опасности прежнего образца больше не переносятся
                FillTargetDangers();
            }

            UpdateInputAvailability();
        };

        targetProfstandard.OnItemSelected += (_, args) =>
        {
            // Cleared first for the same reason as the sample: an unparseable entry leaves no
            // target.
            ProfStandard = null;
            var code = ProfStandardCode.FromString(args);
            if (code == null)
            {
                return;
            }

            ProfStandard = _profStandardRepository.Get(code.Value.value);

            // Dangers already checked in the sample carry over into the new target's list.
            FillTargetDangers(sourceDangers.CheckedItems.Cast<Danger>().ToArray());
            UpdateInputAvailability();
        };
        
        sourceDangers.ItemCheck += (_, args) =>
        {
            if (omitItemCheckHandler)
            {
                return;
            }

            // ItemCheck is raised before CheckedItems changes, so the resulting set is rebuilt by
            // hand as the current checked items plus or minus the changing one; e.g. with A and B
            // checked, unchecking B yields [A].
            var newCheckedAll = new List<Danger>();
            foreach (var item in sourceDangers.CheckedItems)
            {
                newCheckedAll.Add(item as Danger);
            }

            var currentEl = sourceDangers.Items[args.Index] as Danger;
            if (args.NewValue == CheckState.Checked)
            {
                if (!newCheckedAll.Contains(currentEl))
                {
                    newCheckedAll.Add(currentEl);
                }
            }
            else
            {
                newCheckedAll.Remove(currentEl);
            }

            FillTargetDangers(newCheckedAll);
        };

        checkSourceDangers.CheckedChanged += (_, _) =>
        {
            if (omitMassCheckBoxEvents)
            {
                return;
            }
            
            var sourceDangersCount = sourceDangers.Items.Count;
            for (int i = 0; i < sourceDangersCount; i++)
            {
                // Each SetItemChecked call raises ItemCheck, so the target list is rebuilt once
                // per item.
                sourceDangers.SetItemChecked(i, checkSourceDangers.Checked);
            }
            
            UpdateInputAvailability();
        };

        sourceDangers.MouseUp += (_, _) =>
        {
            // Set while the master checkbox is updated so its CheckedChanged handler does not push
            // that state back onto every item.
            omitMassCheckBoxEvents = true;
            var count = sourceDangers.CheckedItems.Count;
            var total = sourceDangers.Items.Count;
            // E.g. 2 of 5 checked gives Indeterminate, 0 gives Unchecked, and 5 of 5 gives
            // Checked; an empty list lands in Unchecked because its count is 0.
            if (0 < count && count < total)
            {
                checkSourceDangers.CheckState = CheckState.Indeterminate;
            }
            else if (count == 0)
            {
                checkSourceDangers.CheckState = CheckState.Unchecked;
            }
            else
            {
                checkSourceDangers.CheckState = CheckState.Checked;
            }
            
            UpdateInputAvailability();
            omitMassCheckBoxEvents = false;
        };
    }

    private void UpdateInputAvailability()
    {
        // All four controls share one condition: both standards are loaded, they have different
        // Ids, and the sample has at least one danger.
        bool anyEnabled = _sourceProfStandard != null && ProfStandard != null && _sourceProfStandard.Id != ProfStandard.Id && _sourceProfStandard.Dangers.Any();
        apply.Enabled = anyEnabled;
        sourceDangers.Enabled = anyEnabled;
        
        checkSourceDangers.Enabled = anyEnabled;
        
        targetDangers.Enabled = anyEnabled;
    }

    private void FillSourceDangers(IReadOnlyCollection<Danger> dangers)
    {
        sourceDangers.Items.Clear();
        sourceDangers.Items.AddRange(dangers.ToArray());
    }

    private void FillTargetDangers(IReadOnlyCollection<Danger> dangers = null)
    {
        targetDangers.Items.Clear();

        // The target's own dangers come first, and only passed dangers whose Id the target lacks
        // are appended, so nothing appears twice; a null argument appends none.
        targetDangers.Items.AddRange(ProfStandard.Dangers.ToArray());

        var dangersForCompare = dangers?.Where(o => !ProfStandard.Dangers.Any(p => p.Id == o.Id));
        if (dangersForCompare != null)
        {
            targetDangers.Items.AddRange(dangersForCompare.ToArray());
        }
    }

    private bool CheckInput()
    {
        List<Danger> newChecked = new List<Danger>();
        foreach (var item in targetDangers.Items)
        {
            newChecked.Add(item as Danger);
        }

        // Compared by Id against the target's current dangers; Apply is refused when the list
        // holds nothing beyond them.
        var anyNewDanger = newChecked.Any(o => !ProfStandard.Dangers.Any(p => p.Id == o.Id));
        if (!anyNewDanger)
        {
            MessageBoxHelper.Info("Для целевого профстандарта не заданы новые опасности");
            return false;
        }

        return true;
    }

    private void apply_Click(object sender, EventArgs e)
    {
        if (!CheckInput() || !MessageBoxHelper.Ask("Связать выбранные опасности с выбранным целевым профстанадртом?"))
        {
            return;
        }
        
        DialogResult = DialogResult.OK;

        // Dangers becomes the shown list, which is the target's original dangers plus the
        // carried-over sample ones; the caller reads the changed entity from ProfStandard after
        // DialogResult OK.
        ProfStandard.Dangers.Clear();
        
        foreach (var item in targetDangers.Items)
        {
            ProfStandard.Dangers.Add(item as Danger);
        }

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
        sourceProfstandard = new SimpleAutocompleteTextBox();
        targetProfstandard = new SimpleAutocompleteTextBox();
        apply = new Button();
        sourceDangers = new CheckedListBox();
        groupBox1 = new GroupBox();
        panel2 = new Panel();
        checkSourceDangers = new CheckBox();
        groupBox2 = new GroupBox();
        targetDangers = new ListBox();
        splitContainer = new SplitContainer();
        panel1 = new Panel();
        groupBox1.SuspendLayout();
        panel2.SuspendLayout();
        groupBox2.SuspendLayout();
        ((ISupportInitialize)splitContainer).BeginInit();
        splitContainer.Panel1.SuspendLayout();
        splitContainer.Panel2.SuspendLayout();
        splitContainer.SuspendLayout();
        panel1.SuspendLayout();
        SuspendLayout();
        // 
        // sourceProfstandard
        // 
        sourceProfstandard.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        sourceProfstandard.AutocompleteItems = null;
        sourceProfstandard.ClearInputOnItemSelect = true;
        sourceProfstandard.Location = new Point(19, 22);
        sourceProfstandard.Name = "sourceProfstandard";
        sourceProfstandard.Placeholder = "Начните ввод...";
        sourceProfstandard.Size = new Size(413, 23);
        sourceProfstandard.TabIndex = 1;
        // 
        // targetProfstandard
        // 
        targetProfstandard.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        targetProfstandard.AutocompleteItems = null;
        targetProfstandard.ClearInputOnItemSelect = true;
        targetProfstandard.Location = new Point(19, 22);
        targetProfstandard.Name = "targetProfstandard";
        targetProfstandard.Placeholder = "Начните ввод...";
        targetProfstandard.Size = new Size(420, 23);
        targetProfstandard.TabIndex = 2;
        // 
        // apply
        // 
        apply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        apply.Location = new Point(825, 8);
        apply.Name = "apply";
        apply.Size = new Size(85, 23);
        apply.TabIndex = 4;
        apply.Text = "Применить";
        apply.UseVisualStyleBackColor = true;
        apply.Click += apply_Click;
        // 
        // sourceDangers
        // 
        sourceDangers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        sourceDangers.FormattingEnabled = true;
        sourceDangers.Location = new Point(19, 74);
        sourceDangers.Name = "sourceDangers";
        sourceDangers.ScrollAlwaysVisible = true;
        sourceDangers.Size = new Size(413, 382);
        sourceDangers.TabIndex = 3;
        // 
        // groupBox1
        // 
        groupBox1.Controls.Add(panel2);
        groupBox1.Controls.Add(sourceDangers);
        groupBox1.Controls.Add(sourceProfstandard);
        groupBox1.Dock = DockStyle.Fill;
        groupBox1.Location = new Point(0, 0);
        groupBox1.Name = "groupBox1";
        groupBox1.Size = new Size(438, 470);
        groupBox1.TabIndex = 5;
        groupBox1.TabStop = false;
        groupBox1.Text = "Образец";
        // 
        // panel2
        // 
        panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        panel2.BackColor = SystemColors.ScrollBar;
        panel2.Controls.Add(checkSourceDangers);
        panel2.Location = new Point(19, 50);
        panel2.Name = "panel2";
        panel2.Size = new Size(413, 25);
        panel2.TabIndex = 7;
        // 
        // checkSourceDangers
        // 
        checkSourceDangers.AutoSize = true;
        checkSourceDangers.Location = new Point(3, 5);
        checkSourceDangers.Name = "checkSourceDangers";
        checkSourceDangers.Size = new Size(15, 14);
        checkSourceDangers.TabIndex = 5;
        checkSourceDangers.ThreeState = false;
        checkSourceDangers.UseVisualStyleBackColor = true;
        // 
        // groupBox2
        // 
        groupBox2.Controls.Add(targetProfstandard);
        groupBox2.Controls.Add(targetDangers);
        groupBox2.Dock = DockStyle.Fill;
        groupBox2.Location = new Point(0, 0);
        groupBox2.Name = "groupBox2";
        groupBox2.Size = new Size(445, 470);
        groupBox2.TabIndex = 6;
        groupBox2.TabStop = false;
        groupBox2.Text = "Целевой профстандарт";
        // 
        // targetDangers
        // 
        targetDangers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        targetDangers.FormattingEnabled = true;
        targetDangers.ItemHeight = 15;
        targetDangers.Location = new Point(19, 56);
        targetDangers.Name = "targetDangers";
        targetDangers.SelectionMode = SelectionMode.None;
        targetDangers.Size = new Size(420, 394);
        targetDangers.TabIndex = 3;
        // 
        // splitContainer
        // 
        splitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        splitContainer.Cursor = Cursors.VSplit;
        splitContainer.Location = new Point(12, 12);
        splitContainer.Name = "splitContainer";
        splitContainer.Panel1.Controls.Add(groupBox1);
        splitContainer.Panel2.Controls.Add(groupBox2);
        splitContainer.Size = new Size(893, 470);
        splitContainer.SplitterDistance = 438;
        splitContainer.SplitterWidth = 10;
        splitContainer.TabIndex = 7;
        // 
        // panel1
        // 
        panel1.Controls.Add(apply);
        panel1.Dock = DockStyle.Bottom;
        panel1.Location = new Point(0, 482);
        panel1.Name = "panel1";
        panel1.Size = new Size(917, 40);
        panel1.TabIndex = 8;
        // 
        // AssignDangersBySampleForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(917, 522);
        Controls.Add(panel1);
        Controls.Add(splitContainer);
        MinimizeBox = false;
        Name = "AssignDangersBySampleForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Привязка опасностей по образцу";
        groupBox1.ResumeLayout(false);
        panel2.ResumeLayout(false);
        panel2.PerformLayout();
        groupBox2.ResumeLayout(false);
        splitContainer.Panel1.ResumeLayout(false);
        splitContainer.Panel2.ResumeLayout(false);
        ((ISupportInitialize)splitContainer).EndInit();
        splitContainer.ResumeLayout(false);
        panel1.ResumeLayout(false);
        ResumeLayout(false);
    }
}
