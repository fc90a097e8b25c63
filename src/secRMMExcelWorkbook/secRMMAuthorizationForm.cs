/*
 * A window that lists property name and value pairs read from a data source computer in a grid,
 * and opens a matching editor dialog when a row is clicked. The constructor stores the computer
 * name, user id and password, and every later step passes them on: GetsecRMMProperties hands them
 * to SecRMMProperties to fill the grid, and the row click path hands them to the checkbox, text
 * box or SNMP dialogs. GetsecRMMProperties should run before the form loads, because the Load
 * handler indexes the first grid column, and columns only exist once a data source is bound. The
 * menu launches two executables found under the AdminUtils folder of the installation directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    public class secRMMAuthorizationForm : Form
    {
        /// <summary>
        /// Connection details passed unchanged to each loader, dialog and WMI helper. Only the
        /// computer name is used on its own, for the title and as the SafeCopy Approver argument.
        /// </summary>
        private string m_stringCurrentSecRMMDataSourceComputerName;
        private string m_stringCurrentSecRMMDataSourceComputerUserId;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem safeCopyApproverToolStripMenuItem;
        private Panel panel1;
        private DataGridView dataGridView1;
        private ToolStripMenuItem deviceTrackerToolStripMenuItem;
        private string m_stringCurrentSecRMMDataSourceComputerPassword = "";
        /// <summary>
        /// Stays null unless a designer component registers with it, so Dispose checks it before
        /// disposing.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// InitializeComponent runs first so the controls exist before anything touches them. The
        /// credentials are stored only afterwards, which is fine because nothing reads them until
        /// Load or a click.
        /// </summary>
        public secRMMAuthorizationForm(string stringSecRMMDataSourceComputerName_in, string stringSecRMMDataSourceComputerUserId_in, string stringSecRMMDataSourceComputerPassword_in)
        {
            InitializeComponent();
            m_stringCurrentSecRMMDataSourceComputerName = stringSecRMMDataSourceComputerName_in;
            m_stringCurrentSecRMMDataSourceComputerUserId = stringSecRMMDataSourceComputerUserId_in;
            m_stringCurrentSecRMMDataSourceComputerPassword = stringSecRMMDataSourceComputerPassword_in;
        }

        /// <summary>
        /// The title gets the computer name appended, for example "secRMM Authorization: HOST1". If
        /// no data source is bound yet, Columns[0] throws, and the catch shows the message instead
        /// of failing the load.
        /// </summary>
        private void secRMMAuthorizationForm_Load(object sender, EventArgs e)
        {
            this.Text = "secRMM Authorization: " + m_stringCurrentSecRMMDataSourceComputerName;
            try
            {
                this.dataGridView1.AutoGenerateColumns = true;
                this.dataGridView1.Dock = DockStyle.Fill;
                this.dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // Keeps property names from being edited in place, so the name that the click
                // handler dispatches on stays intact.
                this.dataGridView1.Columns[0].ReadOnly = true;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Returns whatever SecRMMProperties.GetSecRMMProperties returns. If that call or the
        /// binding throws, it shows the message and returns the initial 0. The loaded list is bound
        /// directly as the grid's data source, which auto-generates the columns that the click
        /// logic reads by index.
        /// </summary>
        public uint GetsecRMMProperties()
        {
            uint luint32ReturnValue = 0;
            try
            {
                SecRMMProperties lsecRMMProperties = new SecRMMProperties();
                luint32ReturnValue = lsecRMMProperties.GetSecRMMProperties(m_stringCurrentSecRMMDataSourceComputerName, m_stringCurrentSecRMMDataSourceComputerUserId,
                    m_stringCurrentSecRMMDataSourceComputerPassword, true);
                dataGridView1.DataSource = lsecRMMProperties.m_ListOfSecRMMProperty;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            return luint32ReturnValue;
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Fires for a click on any cell in a row, not only the value cell, so clicking the name
        /// also opens the editor.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            ProcessDataGridViewEvent(e);
        }

        /// <summary>
        /// Column 0 must hold the property name and column 1 its value, both as strings. The direct
        /// casts throw on any other type.
        /// </summary>
        private void ProcessDataGridViewEvent(DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the column header row, which has no property to edit.
            if (e.RowIndex == -1)
            {
                return;
            }

            string lstringPropertyCell = (string)dataGridView1.Rows[e.RowIndex].Cells[0].Value;
            string lstringValueCell = (string)dataGridView1.Rows[e.RowIndex].Cells[1].Value;
            if (lstringPropertyCell == null)
            {
                MessageBox.Show("Please select a property");
            }
            else
            {
                // These two are shown for information only and are refused before any dialog
                // opens.
                if (lstringPropertyCell == "Version" || lstringPropertyCell == "InstallDateTime")
                {
                    MessageBox.Show(lstringPropertyCell + " cannot be modified.");
                }
                else
                {
                    // On/off properties are edited with a checkbox dialog. Checked is stored as
                    // "on" and unchecked as an empty string. For example, tick ScanDevice and
                    // press OK, and the value cell becomes "on". Cancel leaves the cell unchanged.
                    if (lstringPropertyCell == "MonitorCDROMAndDVD" ||
                        lstringPropertyCell == "BlockCDROMAndDVDWrites" ||
                        lstringPropertyCell == "BlockProgramsOnDevice" ||
                        lstringPropertyCell == "MonitorFloppyDrive" ||
                        lstringPropertyCell == "LogWriteDetails" ||
                        lstringPropertyCell == "LogSecurityEventsAsFailures" ||
                        lstringPropertyCell == "FailWriteIfSourceFileUnknown" ||
                        lstringPropertyCell == "PreApproveSafeCopy" ||
                        lstringPropertyCell == "RequireSmartPhoneLogin" ||
                        lstringPropertyCell == "AllowBitLockerOnly" ||
                        lstringPropertyCell == "ScanDevice" ||
                        lstringPropertyCell == "DebugSecRMM" ||
                        lstringPropertyCell == "SlowComputer"
                        )
                    {
                        // The dialog receives the credentials so that it has the connection
                        // details for the data source computer.
                        FormForCheckBoxSecRMMProperties formForCheckBoxSecRMMProperties = new FormForCheckBoxSecRMMProperties(m_stringCurrentSecRMMDataSourceComputerName, m_stringCurrentSecRMMDataSourceComputerUserId, m_stringCurrentSecRMMDataSourceComputerPassword);
                        formForCheckBoxSecRMMProperties.Initialize(lstringPropertyCell, lstringValueCell);
                        if (formForCheckBoxSecRMMProperties.ShowDialog() == DialogResult.OK)
                        {
                            if (formForCheckBoxSecRMMProperties.checkBoxSecRMMPropertyValue.Checked)
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = "on";
                            }
                            else
                            {
                                dataGridView1.Rows[e.RowIndex].Cells[1].Value = "";
                            }
                        }
                        else
                        {
                            /* do nothing */
                        }
                        // A form shown with ShowDialog is hidden, not disposed, when it closes, so
                        // it is disposed here after its result has been read.
                        formForCheckBoxSecRMMProperties.Dispose();
                    }
                    else if (lstringPropertyCell == "AllowedUsers" ||
                        lstringPropertyCell == "AllowedPrograms" ||
                        lstringPropertyCell == "AllowedSerialNumbers" ||
                        lstringPropertyCell == "AllowedInternalIds" ||
                        lstringPropertyCell == "AllowedDirectories" ||
                        lstringPropertyCell == "AllowedFileExtensions"
                        )
                    {
                        FormForTextBoxSecRMMProperties formForTextBoxSecRMMProperties = new FormForTextBoxSecRMMProperties(m_stringCurrentSecRMMDataSourceComputerName, m_stringCurrentSecRMMDataSourceComputerUserId, m_stringCurrentSecRMMDataSourceComputerPassword);
                        formForTextBoxSecRMMProperties.Initialize(lstringPropertyCell, lstringValueCell);
                        DialogResult lDialogResult = formForTextBoxSecRMMProperties.ShowDialog();
                        if (lDialogResult == DialogResult.OK)
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[1].Value = formForTextBoxSecRMMProperties.textBoxSecRMMPropertyValue.Text;
                        }
                        else
                        {
                            /* do nothing */
                        }
                        formForTextBoxSecRMMProperties.Dispose();
                    }
                    else if (lstringPropertyCell == "SNMP")
                    {
                        // SNMP reads its current setting fresh through WMI rather than from the
                        // grid cell. The grid is not updated after the dialog closes, so any
                        // change shows only on the next load.
                        SecRMMWMI lSecRMMWMI = new SecRMMWMI(m_stringCurrentSecRMMDataSourceComputerName, m_stringCurrentSecRMMDataSourceComputerUserId, m_stringCurrentSecRMMDataSourceComputerPassword);
                        FormForSecRMMSNMP formForSecRMMSNMP = new FormForSecRMMSNMP(lSecRMMWMI);
                        // The property name "SNMP" itself is the key passed to GetSecRMMProperty.
                        String lstringSecRMMSNMPSetting = lSecRMMWMI.GetSecRMMProperty(lstringPropertyCell);
                        formForSecRMMSNMP.Initialize(lstringPropertyCell, lstringSecRMMSNMPSetting);
                        formForSecRMMSNMP.ShowDialog();
                        formForSecRMMSNMP.Dispose();
                    }
                    else
                    {
                        /* do nothing */
                    }
                }
            }
        }


        /// <summary>
        /// Builds the executable path from the installation directory plus
        /// "\AdminUtils\secRMMSafeCopyApprover.exe". Each missing piece (base directory, folder,
        /// file) gets its own message naming the path that was checked.
        /// </summary>
        private void safeCopyApproverToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //First have to get the installation directory
            string lstringsecRMMBaseInstallationDirectory = secRMMExcelSheet.GetSecRMMBaseInstallationDirectory();
            if (lstringsecRMMBaseInstallationDirectory != null)
            {
                string lstringsecRMMInstallUtilsInstallationDirectory = lstringsecRMMBaseInstallationDirectory + @"\AdminUtils\";
                if (Directory.Exists(lstringsecRMMInstallUtilsInstallationDirectory))
                {
                    string lstringsecRMMSafeCopyApproverExecutable = lstringsecRMMInstallUtilsInstallationDirectory + "secRMMSafeCopyApprover.exe";
                    if (File.Exists(lstringsecRMMSafeCopyApproverExecutable))
                    {
                        // Prepare the process to run
                        ProcessStartInfo lprocessStartInfo = new ProcessStartInfo();
                        // Enter in the path to the file
                        lprocessStartInfo.CreateNoWindow = false;
                        // With shell execute off, FileName must be the executable itself, which
                        // the File.Exists check above guarantees at the time of the check.
                        lprocessStartInfo.UseShellExecute = false;
                        lprocessStartInfo.FileName = lstringsecRMMSafeCopyApproverExecutable;
                        // Enter in the command line arguments, everything you would enter after the executable name itself
                        lprocessStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        // Only the computer name is passed on the command line. The user id and
                        // password are not handed to the launched program.
                        lprocessStartInfo.Arguments = m_stringCurrentSecRMMDataSourceComputerName;
                        // Now that everything is set, start the process
                        try
                        {
                            // Start failures, such as access denied, are reported in a message box
                            // instead of propagating out of the menu handler.
                            Process.Start(lprocessStartInfo);
                        }
                        catch (System.Exception exception)
                        {
                            MessageBox.Show(exception.Message);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(lstringsecRMMSafeCopyApproverExecutable + " not found.");
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(lstringsecRMMInstallUtilsInstallationDirectory + " not found.");
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("secRMM directory not found.");
            }
        }

        /// <summary>
        /// Same lookup and launch sequence as SafeCopy Approver, but for secRMMDeviceTracker.exe
        /// and with no command-line arguments.
        /// </summary>
        private void deviceTrackerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //First have to get the installation directory
            string lstringsecRMMBaseInstallationDirectory = secRMMExcelSheet.GetSecRMMBaseInstallationDirectory();
            if (lstringsecRMMBaseInstallationDirectory != null)
            {
                string lstringsecRMMInstallUtilsInstallationDirectory = lstringsecRMMBaseInstallationDirectory + @"\AdminUtils\";
                if (Directory.Exists(lstringsecRMMInstallUtilsInstallationDirectory))
                {
                    string lstringsecRMMDeviceTrackerExecutable = lstringsecRMMInstallUtilsInstallationDirectory + "secRMMDeviceTracker.exe";
                    if (File.Exists(lstringsecRMMDeviceTrackerExecutable))
                    {
                        // Prepare the process to run
                        ProcessStartInfo lprocessStartInfo = new ProcessStartInfo();
                        // Enter in the path to the file
                        lprocessStartInfo.CreateNoWindow = false;
                        lprocessStartInfo.UseShellExecute = false;
                        lprocessStartInfo.FileName = lstringsecRMMDeviceTrackerExecutable;
                        lprocessStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        // Now that everything is set, start the process
                        try
                        {
                            Process.Start(lprocessStartInfo);
                        }
                        catch (System.Exception exception)
                        {
                            MessageBox.Show(exception.Message);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(lstringsecRMMDeviceTrackerExecutable + " not found.");
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(lstringsecRMMInstallUtilsInstallationDirectory + " not found.");
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("secRMM directory not found.");
            }
        }

        /// <summary>
        /// Disposes the container components when called from Dispose(), then lets the base Form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu with its two items, a panel filling the client area, and the grid
        /// filling the panel. Only the two menu clicks, the grid's CellClick and the form's Load
        /// are wired to handlers. Layout is suspended while properties are set, so positions are
        /// computed once at the end. The panel is added before the menu strip, so the menu docks to
        /// the top first and the panel fills the remaining area. Reversing that order would let the
        /// panel cover the menu.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(secRMMAuthorizationForm));
            this.menuStrip1 = new MenuStrip();
            this.deviceTrackerToolStripMenuItem = new ToolStripMenuItem();
            this.panel1 = new Panel();
            this.dataGridView1 = new DataGridView();
            this.safeCopyApproverToolStripMenuItem = new ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
                this.safeCopyApproverToolStripMenuItem,
                this.deviceTrackerToolStripMenuItem});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(495, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // deviceTrackerToolStripMenuItem
            // 
            this.deviceTrackerToolStripMenuItem.Image = global::secRMMExcelWorkbook.Properties.Resources.DeviceTracker;
            this.deviceTrackerToolStripMenuItem.Name = "deviceTrackerToolStripMenuItem";
            this.deviceTrackerToolStripMenuItem.Size = new Size(112, 20);
            this.deviceTrackerToolStripMenuItem.Text = "Device Tracker";
            this.deviceTrackerToolStripMenuItem.Click += new EventHandler(this.deviceTrackerToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dataGridView1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(495, 364);
            this.panel1.TabIndex = 1;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView1.BackgroundColor = Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.Location = new Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new Size(495, 364);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellClick += new DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            // 
            // safeCopyApproverToolStripMenuItem
            // 
            this.safeCopyApproverToolStripMenuItem.AutoToolTip = true;
            this.safeCopyApproverToolStripMenuItem.Image = global::secRMMExcelWorkbook.Properties.Resources.SafeCopyApprover;
            this.safeCopyApproverToolStripMenuItem.Name = "safeCopyApproverToolStripMenuItem";
            this.safeCopyApproverToolStripMenuItem.Size = new Size(137, 20);
            this.safeCopyApproverToolStripMenuItem.Text = "SafeCopy Approver";
            this.safeCopyApproverToolStripMenuItem.ToolTipText = "Start SafeCopy Approver.";
            this.safeCopyApproverToolStripMenuItem.Click += new EventHandler(this.safeCopyApproverToolStripMenuItem_Click);
            // 
            // secRMMAuthorizationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(495, 388);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "secRMMAuthorizationForm";
            this.Text = "secRMM Authorization";
            this.Load += new EventHandler(this.secRMMAuthorizationForm_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
