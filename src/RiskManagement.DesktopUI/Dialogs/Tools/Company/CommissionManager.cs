/*
 * A modal WinForms dialog that edits a company's commissions in place: creating and naming them,
 * keeping one of them active, setting a chairman, and adding, reordering and removing members
 * picked from the company's employees. Each edit is written straight into the passed company's
 * entities, and the OK and Cancel click handlers only close the form. Every edit goes through a
 * wrapped change callback that enables OK, recomputes which controls are enabled, and then
 * notifies the caller. The Fill methods rebuild list boxes while keeping the old selection index
 * where it still fits, and ShowCommission sets the current commission that the member and chairman
 * handlers work on.
 */
using RiskManagement.Entities.Company;

namespace RiskManagement.DesktopUI.Dialogs.Tools.Company {
  public class CommissionManager : Form {
    private readonly Entities.Company.Company _company;
    private readonly Action _changeHandler;
    /// <summary>
    /// Commission shown in the editor panel; it stays null until a commission is selected or
    /// created.
    /// </summary>
    private Entities.Company.Commission _commission;

    public CommissionManager(Entities.Company.Company company, Action changeHandler) {
      InitializeComponent();
      _company = company;
      // OK stays disabled until the first edit runs the wrapper below.
      ok.Enabled = false;
      // The wrapper enables OK and refreshes control availability before it calls the caller's
      // callback.
      _changeHandler = new Action(() => {
        ok.Enabled = true;
        RefreshUiAvailability();
        changeHandler();
      });
      FillCommissions();
      FillEmployees();
      // With nothing selected yet, this disables every control that needs a commission or a
      // member.
      RefreshUiAvailability();
    }

    private void RefreshUiAvailability() {
      var selectedEmployee = availableEmployees.SelectedItem as Employee;
      var employeeSelected = selectedEmployee != null;
      var memberSelected = commissionMembers.SelectedItem != null;
      // Both checks are needed, because the list can have a selection before ShowCommission has
      // set the field.
      var commissionSelected = commissions.SelectedItem != null && _commission != null;
      var commissionIsActive = _commission?.Active == true;
      var canBeAdded = true;
      // With no member selected (index -1) both flags are true, but the buttons stay off because
      // memberSelected is false. With 3 members and index 2, isNotBottom is false, so Down is
      // disabled.
      var isNotBottom = commissionMembers.SelectedIndex != commissionMembers.Items.Count - 1;
      var isNotFirst = commissionMembers.SelectedIndex != 0;

      if (employeeSelected) {
        // When no commission is shown this is null, so canBeAdded becomes false. The current
        // chairman is also excluded from membership.
        bool? isNotMemberYet = _commission?.Members.All((o) => o.Employee != selectedEmployee);
        canBeAdded = isNotMemberYet == true && selectedEmployee != _commission?.Chairman;
      }

      setCommissionChairman.Enabled = employeeSelected && commissionSelected;
      addCommissionMember.Enabled = employeeSelected && commissionSelected && canBeAdded;
      moveCommissionMemberUp.Enabled = memberSelected && isNotFirst;
      moveCommissionMemberDown.Enabled = memberSelected && isNotBottom;
      removeCommissionMember.Enabled = memberSelected;
      markCommissionActive.Enabled = commissionSelected && !commissionIsActive;
      commissionName.Enabled = commissionSelected;
      chairman.Enabled = commissionSelected;
      commissionMembers.Enabled = commissionSelected;
    }

    private void FillCommissions() {
      var selectedIndex = commissions.SelectedIndex;
      commissions.Items.Clear();
      commissions.Items.AddRange(_company.Commissions.ToArray());
      // The old index is reapplied only while it is still in range; otherwise the list is left
      // with no selection.
      if (selectedIndex >= 0 && selectedIndex < commissions.Items.Count) {
        commissions.SetSelected(selectedIndex, true);
      }
    }

    private void FillCommissionMembers() {
      var selectedIndex = commissionMembers.SelectedIndex;
      commissionMembers.Items.Clear();
      // The list shows employees in OrderedMembers order, so a list index equals a position in
      // OrderedMembers, which the move and remove handlers rely on.
      commissionMembers.Items.AddRange(_commission.OrderedMembers.Select(o => o.Employee).ToArray());
      if (selectedIndex >= 0 && selectedIndex < commissionMembers.Items.Count) {
        commissionMembers.SetSelected(selectedIndex, true);
      }
    }

    private void FillEmployees() {
      var selectedIndex = availableEmployees.SelectedIndex;
      availableEmployees.Items.Clear();
      availableEmployees.Items.AddRange(_company.Employees.ToArray());
      if (selectedIndex >= 0 && selectedIndex < availableEmployees.Items.Count) {
        availableEmployees.SetSelected(selectedIndex, true);
      }
    }

    private void ShowCommission(Entities.Company.Commission commission) {
      _commission = commission;
      // The handler is detached while the name is loaded, so showing a commission is not counted
      // as an edit and does not enable OK.
      commissionName.TextChanged -= commissionName_TextChanged;
      commissionName.Text = _commission.Name;
      commissionName.TextChanged += commissionName_TextChanged;
      // A commission with no chairman shows an empty box.
      chairman.Text = _commission.Chairman?.Name;
      FillCommissionMembers();
    }

    private void ok_Click(object sender, EventArgs e) {
      Close();
    }

    private void cancel_Click(object sender, EventArgs e) {
      Close();
    }

    private void createCommission_Click(object sender, EventArgs e) {
      var commission = new Entities.Company.Commission {
        CreatedAt = DateTime.Now,
        Active = _company.Commissions.Count == 0
      };
      _company.Commissions.Add(commission);
      FillCommissions();
      // The new commission is selected in the list and shown straight away.
      commissions.SelectedItem = commission;
      ShowCommission(commission);
      _changeHandler();
    }

    private void markCommissionActive_Click(object sender, EventArgs e) {
      var commission = (Entities.Company.Commission)commissions.SelectedItem;
      if (commission.Active) {
        return;
      }
      // Clearing every flag before setting one keeps a single active commission.
      foreach (var item in _company.Commissions) {
        item.Active = false;
      }
      commission.Active = true;
      FillCommissions();
      _changeHandler();
    }

    private void setCommissionChairman_Click(object sender, EventArgs e) {
      if (availableEmployees.SelectedItem == null) {
        return;
      }
      _commission.Chairman = (Employee)availableEmployees.SelectedItem;
      chairman.Text = _commission.Chairman.Name;
      _changeHandler();
    }

    private void addCommissionMember_Click(object sender, EventArgs e) {
      if (availableEmployees.SelectedItem == null) {
        return;
      }
      // The order number is one above the current maximum. DefaultIfEmpty yields 0 for an empty
      // list, so the first member gets 1, and orders 1, 2, 5 give 6.
      _commission.Members.Add(new() {
        Commission = _commission,
        Employee = (Employee)availableEmployees.SelectedItem,
        OrderNumber = _commission.Members.Select(o => o.OrderNumber).DefaultIfEmpty().Max() + 1
      });
      FillCommissionMembers();
      _changeHandler();
    }

    private void moveCommissionMemberUp_Click(object sender, EventArgs e) {
      var index = commissionMembers.SelectedIndex;
      var members = _commission.OrderedMembers;
      // Every member is renumbered to its list position, swapping the selected one with the one
      // above. For index 2 of 4 members, the positions 0..3 get orders 0, 2, 1, 3.
      for (var i = 0; i < members.Count; i++) {
        var member = members.ElementAt(i);
        if (i == index) {
          member.OrderNumber = index - 1;
          continue;
        }
        if (i == index - 1) {
          member.OrderNumber = index;
          continue;
        }
        member.OrderNumber = i;
      }
      FillCommissionMembers();
      _changeHandler();
      // The selection is restored after the refill so it follows the moved member.
      commissionMembers.SelectedIndex = index - 1;
    }

    private void moveCommissionMemberDown_Click(object sender, EventArgs e) {
      var index = commissionMembers.SelectedIndex;
      var members = _commission.OrderedMembers;
      // Mirrors the move-up loop. For index 1 of 4 members, the orders become 0, 2, 1, 3.
      for (var i = 0; i < members.Count; i++) {
        var member = members.ElementAt(i);
        if (i == index) {
          member.OrderNumber = index + 1;
          continue;
        }
        if (i == index + 1) {
          member.OrderNumber = index;
          continue;
        }
        member.OrderNumber = i;
      }
      FillCommissionMembers();
      _changeHandler();
      commissionMembers.SelectedIndex = index + 1;
    }

    private void removeCommissionMember_Click(object sender, EventArgs e) {
      var selectedMember = (Employee)commissionMembers.SelectedItem;
      // The member record is found by its employee, matching what the list displays.
      var member = _commission.Members.First((o) => o.Employee == selectedMember);
      _commission.Members.Remove(member);
      FillCommissionMembers();
      _changeHandler();
    }

    private void commissions_SelectedIndexChanged(object sender, EventArgs e) {
      ShowCommission((Entities.Company.Commission)commissions.SelectedItem);
      RefreshUiAvailability();
    }

    private void commissionMembers_SelectedIndexChanged(object sender, EventArgs e) {
      RefreshUiAvailability();
    }

    private void availableEmployees_SelectedIndexChanged(object sender, EventArgs e) {
      RefreshUiAvailability();
    }

    /// <summary>
    /// The name is stored only when focus leaves the box. TextChanged just marks the dialog as
    /// changed.
    /// </summary>
    private void commissionName_Leave(object sender, EventArgs e) {
      _commission.Name = commissionName.Text;
      FillCommissions();
    }

    private void commissionName_TextChanged(object sender, EventArgs e) {
      _changeHandler();
    }

    private void createEmployee_Click(object sender, EventArgs e) {
      // The employee is added only when the dialog returns OK.
      using var form = new EmployeeForm();
      if (form.ShowDialog() == DialogResult.OK) {
        _company.Employees.Add(form.Employee);
        FillEmployees();
        _changeHandler();
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and wires their event handlers. The commissionName TextChanged
    /// subscription made here is the one that ShowCommission detaches and reattaches.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      commissions = new ListBox();
      availableEmployees = new ListBox();
      commissionMembers = new ListBox();
      chairman = new TextBox();
      setCommissionChairman = new Button();
      addCommissionMember = new Button();
      removeCommissionMember = new Button();
      createEmployee = new Button();
      commissionName = new TextBox();
      createCommission = new Button();
      ok = new Button();
      cancel = new Button();
      label1 = new Label();
      label2 = new Label();
      markCommissionActive = new Button();
      toolTip = new ToolTip(components);
      moveCommissionMemberUp = new Button();
      moveCommissionMemberDown = new Button();
      SuspendLayout();
      // 
      // commissions
      // 
      commissions.FormattingEnabled = true;
      commissions.ItemHeight = 15;
      commissions.Location = new Point(45, 12);
      commissions.Name = "commissions";
      commissions.Size = new Size(220, 349);
      commissions.TabIndex = 0;
      commissions.SelectedIndexChanged += commissions_SelectedIndexChanged;
      // 
      // availableEmployees
      // 
      availableEmployees.FormattingEnabled = true;
      availableEmployees.ItemHeight = 15;
      availableEmployees.Location = new Point(582, 12);
      availableEmployees.Name = "availableEmployees";
      availableEmployees.Size = new Size(220, 349);
      availableEmployees.TabIndex = 31;
      availableEmployees.SelectedIndexChanged += availableEmployees_SelectedIndexChanged;
      // 
      // commissionMembers
      // 
      commissionMembers.FormattingEnabled = true;
      commissionMembers.ItemHeight = 15;
      commissionMembers.Location = new Point(273, 72);
      commissionMembers.Name = "commissionMembers";
      commissionMembers.Size = new Size(270, 289);
      commissionMembers.TabIndex = 23;
      commissionMembers.SelectedIndexChanged += commissionMembers_SelectedIndexChanged;
      // 
      // chairman
      // 
      chairman.Location = new Point(362, 43);
      chairman.Name = "chairman";
      chairman.ReadOnly = true;
      chairman.Size = new Size(181, 23);
      chairman.TabIndex = 1;
      chairman.TabStop = false;
      // 
      // setCommissionChairman
      // 
      setCommissionChairman.Image = Properties.Resources.left_arrow;
      setCommissionChairman.Location = new Point(549, 43);
      setCommissionChairman.Name = "setCommissionChairman";
      setCommissionChairman.Size = new Size(27, 24);
      setCommissionChairman.TabIndex = 32;
      toolTip.SetToolTip(setCommissionChairman, "Назначить выбранного сотрудника председателем комиссии");
      setCommissionChairman.UseVisualStyleBackColor = true;
      setCommissionChairman.Click += setCommissionChairman_Click;
      // 
      // addCommissionMember
      // 
      addCommissionMember.Image = Properties.Resources.left_arrow;
      addCommissionMember.Location = new Point(549, 73);
      addCommissionMember.Name = "addCommissionMember";
      addCommissionMember.Size = new Size(27, 24);
      addCommissionMember.TabIndex = 33;
      toolTip.SetToolTip(addCommissionMember, "Назначить выбранного сотрудника членом комиссии");
      addCommissionMember.UseVisualStyleBackColor = true;
      addCommissionMember.Click += addCommissionMember_Click;
      // 
      // removeCommissionMember
      // 
      removeCommissionMember.Image = Properties.Resources.delete;
      removeCommissionMember.Location = new Point(549, 160);
      removeCommissionMember.Name = "removeCommissionMember";
      removeCommissionMember.Size = new Size(27, 24);
      removeCommissionMember.TabIndex = 27;
      toolTip.SetToolTip(removeCommissionMember, "Удалить выбранного члена комиссии");
      removeCommissionMember.UseVisualStyleBackColor = true;
      removeCommissionMember.Click += removeCommissionMember_Click;
      // 
      // createEmployee
      // 
      createEmployee.Image = Properties.Resources.add_bw;
      createEmployee.Location = new Point(808, 11);
      createEmployee.Name = "createEmployee";
      createEmployee.Size = new Size(27, 24);
      createEmployee.TabIndex = 34;
      toolTip.SetToolTip(createEmployee, "Добавить сотрудника");
      createEmployee.UseVisualStyleBackColor = true;
      createEmployee.Click += createEmployee_Click;
      // 
      // commissionName
      // 
      commissionName.Location = new Point(362, 13);
      commissionName.Name = "commissionName";
      commissionName.Size = new Size(181, 23);
      commissionName.TabIndex = 22;
      commissionName.TextChanged += commissionName_TextChanged;
      commissionName.Leave += commissionName_Leave;
      // 
      // createCommission
      // 
      createCommission.Image = Properties.Resources.add_bw;
      createCommission.Location = new Point(12, 11);
      createCommission.Name = "createCommission";
      createCommission.Size = new Size(27, 24);
      createCommission.TabIndex = 11;
      toolTip.SetToolTip(createCommission, "Создать комиссию");
      createCommission.UseVisualStyleBackColor = true;
      createCommission.Click += createCommission_Click;
      // 
      // ok
      // 
      ok.DialogResult = DialogResult.OK;
      ok.Location = new Point(679, 372);
      ok.Name = "ok";
      ok.Size = new Size(75, 23);
      ok.TabIndex = 5;
      ok.Text = "OK";
      ok.UseVisualStyleBackColor = true;
      ok.Click += ok_Click;
      // 
      // cancel
      // 
      cancel.DialogResult = DialogResult.Cancel;
      cancel.Location = new Point(760, 372);
      cancel.Name = "cancel";
      cancel.Size = new Size(75, 23);
      cancel.TabIndex = 5;
      cancel.Text = "Отмена";
      cancel.UseVisualStyleBackColor = true;
      cancel.Click += cancel_Click;
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new Point(273, 16);
      label1.Name = "label1";
      label1.Size = new Size(59, 15);
      label1.TabIndex = 6;
      label1.Text = "Название";
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new Point(273, 45);
      label2.Name = "label2";
      label2.Size = new Size(83, 15);
      label2.TabIndex = 6;
      label2.Text = "Председатель";
      // 
      // markCommissionActive
      // 
      markCommissionActive.Image = Properties.Resources.mark;
      markCommissionActive.Location = new Point(12, 41);
      markCommissionActive.Name = "markCommissionActive";
      markCommissionActive.Size = new Size(27, 24);
      markCommissionActive.TabIndex = 13;
      toolTip.SetToolTip(markCommissionActive, "Сделать комиссию активной. Она будет использована при формировании отчётов");
      markCommissionActive.UseVisualStyleBackColor = true;
      markCommissionActive.Click += markCommissionActive_Click;
      // 
      // moveCommissionMemberUp
      // 
      moveCommissionMemberUp.Image = Properties.Resources.up_arrow;
      moveCommissionMemberUp.Location = new Point(549, 102);
      moveCommissionMemberUp.Name = "moveCommissionMemberUp";
      moveCommissionMemberUp.Size = new Size(27, 24);
      moveCommissionMemberUp.TabIndex = 25;
      moveCommissionMemberUp.UseVisualStyleBackColor = true;
      moveCommissionMemberUp.Click += moveCommissionMemberUp_Click;
      // 
      // moveCommissionMemberDown
      // 
      moveCommissionMemberDown.Image = Properties.Resources.down_arrow;
      moveCommissionMemberDown.Location = new Point(549, 131);
      moveCommissionMemberDown.Name = "moveCommissionMemberDown";
      moveCommissionMemberDown.Size = new Size(27, 24);
      moveCommissionMemberDown.TabIndex = 26;
      moveCommissionMemberDown.UseVisualStyleBackColor = true;
      moveCommissionMemberDown.Click += moveCommissionMemberDown_Click;
      // 
      // CommissionManager
      // 
      AutoScaleDimensions = new SizeF(7F, 14F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(849, 418);
      Controls.Add(label2);
      Controls.Add(label1);
      Controls.Add(cancel);
      Controls.Add(ok);
      Controls.Add(markCommissionActive);
      Controls.Add(createCommission);
      Controls.Add(commissionName);
      Controls.Add(moveCommissionMemberDown);
      Controls.Add(moveCommissionMemberUp);
      Controls.Add(removeCommissionMember);
      Controls.Add(addCommissionMember);
      Controls.Add(createEmployee);
      Controls.Add(setCommissionChairman);
      Controls.Add(chairman);
      Controls.Add(availableEmployees);
      Controls.Add(commissionMembers);
      Controls.Add(commissions);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "CommissionManager";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Управление комиссиями";
      ResumeLayout(false);
      PerformLayout();
    }

    private System.ComponentModel.IContainer components;
    private ListBox commissions;
    private ListBox availableEmployees;
    private ListBox commissionMembers;
    private TextBox chairman;
    private Button setCommissionChairman;
    private Button addCommissionMember;
    private Button removeCommissionMember;
    private Button createEmployee;
    private TextBox commissionName;
    private Button createCommission;
    private Button ok;
    private Button cancel;
    private Label label1;
    private Label label2;
    private Button markCommissionActive;
    private ToolTip toolTip;
    private Button moveCommissionMemberUp;
    private Button moveCommissionMemberDown;
  }
}
