/*
 * Modal dialog that collects an employee's name and post. OK stays disabled until both boxes hold
 * non-whitespace text. Enter and Escape in either box act as OK and Cancel, and the Employee
 * property builds the result from the boxes only when the dialog closed with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RiskManagement.Entities.Company;

namespace RiskManagement.DesktopUI.Dialogs.Tools;

public class EmployeeForm : Form
{
    /// <summary>
    /// Null unless the dialog closed with OK. Each read builds a new Employee from the current box
    /// texts.
    /// </summary>
    public Employee Employee => DialogResult != DialogResult.OK
        ? null
        : new Employee
        {
            Name = name.Text,
            Post = post.Text
        };

    public EmployeeForm()
    {
        InitializeComponent();

        RefreshUiAvailability();

        void HandleKeyUp(object sender, KeyEventArgs args)
        {
            // Enter is ignored while OK is disabled, so an incomplete entry cannot be accepted,
            // while Escape always cancels. Both close the form through the buttons' DialogResult
            // values.
            if (args.KeyCode == Keys.Enter && ok.Enabled)
                ok.PerformClick();
            else if(args.KeyCode == Keys.Escape)
                cancel.PerformClick();
        }
        name.KeyUp += (_, args) => HandleKeyUp(null, args);
        post.KeyUp += (_, args) => HandleKeyUp(null, args);
    }

    private void RefreshUiAvailability()
    {
        // Whitespace-only text counts as empty.
        ok.Enabled =
            !string.IsNullOrWhiteSpace(name.Text)
            && !string.IsNullOrWhiteSpace(post.Text);
    }

    private void name_TextChanged(object sender, EventArgs e)
    {
        RefreshUiAvailability();
    }

    private void post_TextChanged(object sender, EventArgs e)
    {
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
    private Label label1;
    private Label label2;
    private TextBox name;
    private TextBox post;
    private Button ok;
    private Button cancel;

    private void InitializeComponent()
    {
        label1 = new Label();
        label2 = new Label();
        name = new TextBox();
        post = new TextBox();
        ok = new Button();
        cancel = new Button();
        SuspendLayout();
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(15, 20);
        label1.Name = "label1";
        label1.Size = new Size(34, 15);
        label1.TabIndex = 0;
        label1.Text = "ФИО";
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(15, 49);
        label2.Name = "label2";
        label2.Size = new Size(69, 15);
        label2.TabIndex = 0;
        label2.Text = "Должность";
        // 
        // name
        // 
        name.Location = new Point(93, 17);
        name.Name = "name";
        name.Size = new Size(326, 23);
        name.TabIndex = 1;
        name.TextChanged += name_TextChanged;
        // 
        // post
        // 
        post.Location = new Point(93, 46);
        post.Name = "post";
        post.Size = new Size(326, 23);
        post.TabIndex = 2;
        post.TextChanged += post_TextChanged;
        // 
        // ok
        // 
        ok.DialogResult = DialogResult.OK;
        ok.Location = new Point(263, 90);
        ok.Name = "ok";
        ok.Size = new Size(75, 23);
        ok.TabIndex = 3;
        ok.Text = "OK";
        ok.UseVisualStyleBackColor = true;
        // 
        // cancel
        // 
        cancel.DialogResult = DialogResult.Cancel;
        cancel.Location = new Point(344, 90);
        cancel.Name = "cancel";
        cancel.Size = new Size(75, 23);
        cancel.TabIndex = 4;
        cancel.Text = "Отмена";
        cancel.UseVisualStyleBackColor = true;
        // 
        // EmployeeForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(431, 127);
        Controls.Add(cancel);
        Controls.Add(ok);
        Controls.Add(post);
        Controls.Add(name);
        Controls.Add(label2);
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "EmployeeForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Сотрудник";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
