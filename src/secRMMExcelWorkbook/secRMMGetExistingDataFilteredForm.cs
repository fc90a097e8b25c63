/*
 * A fixed dialog holds two pickers in a 12-hour custom format that set the event range. OK and
 * Cancel close it with the matching result, and Enter and Escape trigger them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    /// <summary>
    /// Asks for the date-time range of the events to read. The caller reads both pickers after OK.
    /// </summary>
    public class secRMMGetExistingDataFilteredForm : Form
    {
        public DateTimePicker dateTimePickerFrom;
        public DateTimePicker dateTimePickerTo;
        private Label labelFrom;
        private Label labelTo;
        private Button buttonOK;
        private Button buttonCancel;
        private IContainer components = null;

        public secRMMGetExistingDataFilteredForm()
        {
            InitializeComponent();

            // Today's events by default.
            dateTimePickerFrom.Value = DateTime.Today;
            // To stops one second before midnight, so the range covers all of today: 12:00:00 AM
            // to 11:59:59 PM.
            dateTimePickerTo.Value = DateTime.Today.AddDays(1).AddSeconds(-1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelFrom = new Label();
            this.dateTimePickerFrom = new DateTimePicker();
            this.labelTo = new Label();
            this.dateTimePickerTo = new DateTimePicker();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelFrom
            // 
            this.labelFrom.AutoSize = true;
            this.labelFrom.Location = new Point(12, 18);
            this.labelFrom.Name = "labelFrom";
            this.labelFrom.Text = "From:";
            // 
            // dateTimePickerFrom
            // 
            this.dateTimePickerFrom.CustomFormat = "MM/dd/yyyy hh:mm:ss tt";
            this.dateTimePickerFrom.Format = DateTimePickerFormat.Custom;
            this.dateTimePickerFrom.Location = new Point(60, 14);
            this.dateTimePickerFrom.Name = "dateTimePickerFrom";
            this.dateTimePickerFrom.Size = new Size(200, 20);
            this.dateTimePickerFrom.TabIndex = 0;
            // 
            // labelTo
            // 
            this.labelTo.AutoSize = true;
            this.labelTo.Location = new Point(12, 48);
            this.labelTo.Name = "labelTo";
            this.labelTo.Text = "To:";
            // 
            // dateTimePickerTo
            // 
            this.dateTimePickerTo.CustomFormat = "MM/dd/yyyy hh:mm:ss tt";
            this.dateTimePickerTo.Format = DateTimePickerFormat.Custom;
            this.dateTimePickerTo.Location = new Point(60, 44);
            this.dateTimePickerTo.Name = "dateTimePickerTo";
            this.dateTimePickerTo.Size = new Size(200, 20);
            this.dateTimePickerTo.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(50, 80);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "&OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(160, 80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "&Cancel";
            // 
            // secRMMGetExistingDataFilteredForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 115);
            this.Controls.Add(this.labelFrom);
            this.Controls.Add(this.dateTimePickerFrom);
            this.Controls.Add(this.labelTo);
            this.Controls.Add(this.dateTimePickerTo);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "secRMMGetExistingDataFilteredForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "secRMM Get Existing Data (Filtered)";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
