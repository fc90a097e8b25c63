/*
 * A fixed dialog holds one multi-line box for the computer names. Only Cancel is bound to a key
 * (Escape); with no accept button, Enter adds a new line to the list rather than closing the
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    /// <summary>
    /// Asks for the computers to read, one name a line. The caller reads the text after OK.
    /// </summary>
    public class secRMMGetDataFromMultipleComputersForm : Form
    {
        public RichTextBox richTextBoxComputerList;
        private Label labelComputerList;
        private Button buttonOK;
        private Button buttonCancel;
        private IContainer components = null;

        public secRMMGetDataFromMultipleComputersForm()
        {
            InitializeComponent();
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
            this.labelComputerList = new Label();
            this.richTextBoxComputerList = new RichTextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelComputerList
            // 
            this.labelComputerList.AutoSize = true;
            this.labelComputerList.Location = new Point(12, 9);
            this.labelComputerList.Name = "labelComputerList";
            this.labelComputerList.Text = "Computers (one per line):";
            // 
            // richTextBoxComputerList
            // 
            this.richTextBoxComputerList.Location = new Point(12, 28);
            this.richTextBoxComputerList.Name = "richTextBoxComputerList";
            this.richTextBoxComputerList.Size = new Size(260, 180);
            this.richTextBoxComputerList.TabIndex = 0;
            this.richTextBoxComputerList.Text = "";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(50, 220);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "&OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(160, 220);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "&Cancel";
            // 
            // secRMMGetDataFromMultipleComputersForm
            // 
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 255);
            this.Controls.Add(this.labelComputerList);
            this.Controls.Add(this.richTextBoxComputerList);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "secRMMGetDataFromMultipleComputersForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "secRMM Get Existing Data From Multiple Computers";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
