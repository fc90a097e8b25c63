/*
 * The constructor turns the incoming computer name into the radio choice and fills the remote
 * fields only for another computer. The CheckedChanged handler keeps those fields enabled just
 * while Remote is chosen. After OK, the caller reads radioButtonLocalComputer and the three public
 * text boxes. Nothing here checks what was typed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    /// <summary>
    /// Lets the user choose this computer or another one (with the user id and password to reach
    /// it) as the data source. The caller reads the controls after OK.
    /// </summary>
    public class secRMMDataSourceComputerForm : Form
    {
        public RadioButton radioButtonLocalComputer;
        /// <summary>
        /// This is private because the caller can tell Remote from Local by reading
        /// radioButtonLocalComputer alone.
        /// </summary>
        private RadioButton radioButtonRemoteComputer;
        public TextBox textBoxRemoteComputer;
        public TextBox textBoxRemoteComputerUserId;
        public MaskedTextBox maskedTextBoxRemoteComputerPassword;
        private Label labelRemoteComputer;
        private Label labelRemoteComputerUserId;
        private Label labelRemoteComputerPassword;
        private Button buttonOK;
        private Button buttonCancel;
        private IContainer components = null;

        public secRMMDataSourceComputerForm(string stringSecRMMDataSourceComputerName_in, string stringSecRMMDataSourceComputerUserId_in, string stringSecRMMDataSourceComputerPassword_in)
        {
            InitializeComponent();

            // "localhost" and "." both name this computer (see secRMMCore).
            if (stringSecRMMDataSourceComputerName_in == "localhost" || stringSecRMMDataSourceComputerName_in == ".")
            {
                radioButtonLocalComputer.Checked = true;
            }
            else
            {
                // Checking this raises CheckedChanged, which enables the fields it fills.
                radioButtonRemoteComputer.Checked = true;
                textBoxRemoteComputer.Text = stringSecRMMDataSourceComputerName_in;
                textBoxRemoteComputerUserId.Text = stringSecRMMDataSourceComputerUserId_in;
                maskedTextBoxRemoteComputerPassword.Text = stringSecRMMDataSourceComputerPassword_in;
            }
            // This call is needed for the local case. Checking Local leaves Remote unchecked as it
            // already was, so its CheckedChanged never fires, and without this call the remote
            // fields would stay enabled.
            radioButtonRemoteComputer_CheckedChanged(null, null);
        }

        private void radioButtonRemoteComputer_CheckedChanged(object sender, EventArgs e)
        {
            // The remote computer's name and credentials are only editable when it is chosen.
            textBoxRemoteComputer.Enabled = radioButtonRemoteComputer.Checked;
            textBoxRemoteComputerUserId.Enabled = radioButtonRemoteComputer.Checked;
            maskedTextBoxRemoteComputerPassword.Enabled = radioButtonRemoteComputer.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the Remote button has a CheckedChanged handler. Both buttons sit on the form
        /// itself, so checking either one unchecks the other and raises that handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonLocalComputer = new RadioButton();
            this.radioButtonRemoteComputer = new RadioButton();
            this.labelRemoteComputer = new Label();
            this.textBoxRemoteComputer = new TextBox();
            this.labelRemoteComputerUserId = new Label();
            this.textBoxRemoteComputerUserId = new TextBox();
            this.labelRemoteComputerPassword = new Label();
            this.maskedTextBoxRemoteComputerPassword = new MaskedTextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // radioButtonLocalComputer
            // 
            this.radioButtonLocalComputer.AutoSize = true;
            this.radioButtonLocalComputer.Location = new Point(12, 12);
            this.radioButtonLocalComputer.Name = "radioButtonLocalComputer";
            this.radioButtonLocalComputer.TabIndex = 0;
            this.radioButtonLocalComputer.Text = "This computer";
            // 
            // radioButtonRemoteComputer
            // 
            this.radioButtonRemoteComputer.AutoSize = true;
            this.radioButtonRemoteComputer.Location = new Point(12, 38);
            this.radioButtonRemoteComputer.Name = "radioButtonRemoteComputer";
            this.radioButtonRemoteComputer.TabIndex = 1;
            this.radioButtonRemoteComputer.Text = "Remote computer";
            this.radioButtonRemoteComputer.CheckedChanged += new EventHandler(this.radioButtonRemoteComputer_CheckedChanged);
            // 
            // labelRemoteComputer
            // 
            this.labelRemoteComputer.AutoSize = true;
            this.labelRemoteComputer.Location = new Point(30, 67);
            this.labelRemoteComputer.Name = "labelRemoteComputer";
            this.labelRemoteComputer.Text = "Computer:";
            // 
            // textBoxRemoteComputer
            // 
            this.textBoxRemoteComputer.Location = new Point(150, 64);
            this.textBoxRemoteComputer.Name = "textBoxRemoteComputer";
            this.textBoxRemoteComputer.Size = new Size(200, 20);
            this.textBoxRemoteComputer.TabIndex = 2;
            // 
            // labelRemoteComputerUserId
            // 
            this.labelRemoteComputerUserId.AutoSize = true;
            this.labelRemoteComputerUserId.Location = new Point(30, 93);
            this.labelRemoteComputerUserId.Name = "labelRemoteComputerUserId";
            this.labelRemoteComputerUserId.Text = "User (DOMAIN\\user):";
            // 
            // textBoxRemoteComputerUserId
            // 
            this.textBoxRemoteComputerUserId.Location = new Point(150, 90);
            this.textBoxRemoteComputerUserId.Name = "textBoxRemoteComputerUserId";
            this.textBoxRemoteComputerUserId.Size = new Size(200, 20);
            this.textBoxRemoteComputerUserId.TabIndex = 3;
            // 
            // labelRemoteComputerPassword
            // 
            this.labelRemoteComputerPassword.AutoSize = true;
            this.labelRemoteComputerPassword.Location = new Point(30, 119);
            this.labelRemoteComputerPassword.Name = "labelRemoteComputerPassword";
            this.labelRemoteComputerPassword.Text = "Password:";
            // 
            // maskedTextBoxRemoteComputerPassword
            // 
            this.maskedTextBoxRemoteComputerPassword.Location = new Point(150, 116);
            this.maskedTextBoxRemoteComputerPassword.Name = "maskedTextBoxRemoteComputerPassword";
            this.maskedTextBoxRemoteComputerPassword.PasswordChar = '*';
            this.maskedTextBoxRemoteComputerPassword.Size = new Size(200, 20);
            this.maskedTextBoxRemoteComputerPassword.TabIndex = 4;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(74, 152);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "&OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(194, 152);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "&Cancel";
            // 
            // secRMMDataSourceComputerForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(364, 187);
            this.Controls.Add(this.radioButtonLocalComputer);
            this.Controls.Add(this.radioButtonRemoteComputer);
            this.Controls.Add(this.labelRemoteComputer);
            this.Controls.Add(this.textBoxRemoteComputer);
            this.Controls.Add(this.labelRemoteComputerUserId);
            this.Controls.Add(this.textBoxRemoteComputerUserId);
            this.Controls.Add(this.labelRemoteComputerPassword);
            this.Controls.Add(this.maskedTextBoxRemoteComputerPassword);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "secRMMDataSourceComputerForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "secRMM Data Source Computer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
