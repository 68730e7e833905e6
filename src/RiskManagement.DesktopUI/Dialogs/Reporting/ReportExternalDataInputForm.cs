/*
 * Modal dialog that asks for a report date, pre-filled from the session options. Confirming stores
 * the chosen date under "ReportDate" in Data, writes it back to the session options, sets the OK
 * result and closes the form. Callers read Data after an OK result. If the form is closed any
 * other way, Data stays empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Awesome.Net.WritableOptions;
using RiskManagement.Application.Interfaces.Options;

namespace DesktopUI.Dialogs.Reporting {
    /// <summary>
    /// Предоставляет форму для ввода обязательных/дополнительных параметров
    /// для построения отчётов.
    /// </summary>
    public class ReportExternalDataInputForm : Form {
        #region Data members

        private readonly IWritableOptions<SessionOptions> _sessionOptions;
        private readonly Dictionary<String, Object> _data;
        private System.ComponentModel.IContainer components;
        private DateTimePicker reportsDate;
        private Label label1;
        private Button button1;
        #endregion

        #region ctor
        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="ReportExternalDataInputForm"/>
        /// </summary>
        public ReportExternalDataInputForm(IWritableOptions<SessionOptions> sessionOptions) {
            InitializeComponent();
            _sessionOptions = sessionOptions;
            _data = new Dictionary<String, Object>();

            // Falls back to the current time when the session options supply no value, so the
            // picker always starts with a date.
            reportsDate.Value = sessionOptions.Value?.ReportDate ?? DateTime.Now;
        }
        #endregion

#nullable enable
        /// <summary>
        /// Данные, введенные пользователем.
        /// </summary>
        public IReadOnlyDictionary<String, Object> Data => _data;
#nullable restore
        #region methods
        private void finish_Click(Object sender, EventArgs e) {
            // Set before Close so that ShowDialog returns OK to the caller.
            DialogResult = DialogResult.OK;
            // "ReportDate" is the key callers look up in Data. Add would throw if the key were
            // already present.
            _data.Add("ReportDate", reportsDate.Value);

            // Writes the chosen date back into the same options object the constructor reads, so a
            // later dialog built on it opens with this date.
            _sessionOptions.Update(o => {
                o.ReportDate = reportsDate.Value;
            }, true);

            Close();
        }
        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the date picker, a label and the finish button. The button's Click is the only
        /// event wired, and it goes to finish_Click.
        /// </summary>
        private void InitializeComponent() {
            reportsDate = new DateTimePicker();
            label1 = new Label();
            button1 = new Button();
            SuspendLayout();
            // 
            // reportsDate
            // 
            reportsDate.Location = new System.Drawing.Point(86, 12);
            reportsDate.Name = "reportsDate";
            reportsDate.Size = new System.Drawing.Size(200, 23);
            reportsDate.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 18);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(32, 15);
            label1.TabIndex = 1;
            label1.Text = "Дата";
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(191, 81);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(95, 23);
            button1.TabIndex = 2;
            button1.Text = "Завершить";
            button1.UseVisualStyleBackColor = true;
            button1.Click += finish_Click;
            // 
            // ReportExternalDataInputForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(300, 116);
            Controls.Add(button1);
            Controls.Add(label1);
            Controls.Add(reportsDate);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "ReportExternalDataInputForm";
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Настройки отчётов";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
