/*
 * Edits one property value in a modal dialog and writes it back through SecRMMWMI when OK is
 * pressed. A caller constructs the form with the data-source computer name, user id and password,
 * then calls Initialize with the property name and current value. The name is kept in
 * labelSecRMMPropertyName.Text, and most handlers branch on that text. Helper buttons put users,
 * program paths, directories, variable tokens or fixed strings into the text box, mostly as
 * semicolon-separated entries. Network directories are turned into UNC paths through
 * WNetGetUniversalName. For three property names, a leading marker is moved into a check box on
 * load and put back on save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using Privoria.ManagementConsole.SecRMM;

namespace secRMMExcelWorkbook
{
  public class FormForTextBoxSecRMMProperties : Form
  {
    const int UNIVERSAL_NAME_INFO_LEVEL = 1;
    const int REMOTE_NAME_INFO_LEVEL = 2;
    /// <summary>
    /// Win32 status returned when the buffer is too small; WNetGetUniversalName then writes the
    /// size it needs into lpBufferSize.
    /// </summary>
    const int ERROR_MORE_DATA       = 234;
    const int NOERROR               = 0;

    /// <summary>
    /// Marker placed in front of AllowedSerialNumbers, AllowedInternalIds and AllowedUsers values
    /// while the check box is ticked. It is stripped before display and before the advanced editor,
    /// and buttonOK re-adds it, so the user normally edits the value without it.
    /// </summary>
    private const string m_stringEnforceWhenPluggedIn = "[EnforceWhenPluggedIn]";

    [DllImport("mpr.dll")]
    [return: MarshalAs(UnmanagedType.U4)]
    static extern int WNetGetUniversalName(string lpLocalPath,
      [MarshalAs(UnmanagedType.U4)] int dwInfoLevel, IntPtr lpBuffer,
      [MarshalAs(UnmanagedType.U4)] ref int lpBufferSize);

    /// <summary>
    /// Created on the first OK click that passes validation, then reused, for example when a save
    /// fails and the user presses OK again.
    /// </summary>
    private SecRMMWMI m_SecRMMWMI = null;
    private string m_stringCurrentSecRMMDataSourceComputerName = null;
    private string m_stringCurrentSecRMMDataSourceComputerUserId = null;
    /// <summary>
    /// These three values are passed unchanged to the SecRMMWMI constructor in buttonOK_Click.
    /// </summary>
    private string m_stringCurrentSecRMMDataSourceComputerPassword = "";

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Label labelSecRMMPropertyName;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonClear;
    private System.Windows.Forms.Button buttonDialogHelper;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    public System.Windows.Forms.TextBox textBoxSecRMMPropertyValue;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
    private System.Windows.Forms.Button buttonInsertVariable;
    private System.Windows.Forms.ComboBox comboBoxVariables;
    private System.Windows.Forms.GroupBox groupBoxVariables;
    private System.Windows.Forms.Button buttonSafeCopyOrLockDown;
    private System.Windows.Forms.CheckBox checkBoxEnforceWhenPluggedIn;
    private System.Windows.Forms.Button buttonAdvancedEditor;


    public FormForTextBoxSecRMMProperties(string stringSecRMMDataSourceComputerName_in, string stringSecRMMDataSourceComputerUserId_in, string stringSecRMMDataSourceComputerPassword_in)
    {
      InitializeComponent();

      textBoxSecRMMPropertyValue.Focus();

      m_stringCurrentSecRMMDataSourceComputerName = stringSecRMMDataSourceComputerName_in;
      m_stringCurrentSecRMMDataSourceComputerUserId = stringSecRMMDataSourceComputerUserId_in;
      m_stringCurrentSecRMMDataSourceComputerPassword = stringSecRMMDataSourceComputerPassword_in;
    }


    private void FormForTextBoxSecRMMProperties_Load(object sender, EventArgs e)
    {
      this.Text = "secRMM Property";
    }


    /// <summary>
    /// Must run after construction and before the form is shown. It decides which helpers are
    /// visible, fills the variable list and stores the property name in the label that later
    /// handlers test. For AllowedSerialNumbers, AllowedInternalIds and AllowedUsers the value must
    /// be non-null, because StartsWith is called on it.
    /// </summary>
    public void Initialize(string stringSecRMMPropertyName_in, string stringSecRMMPropertyValue_in)
    {
      if ((stringSecRMMPropertyName_in != "AllowedUsers") &&
          (stringSecRMMPropertyName_in != "AllowedPrograms") &&
          (stringSecRMMPropertyName_in != "AllowedDirectories") &&
          (stringSecRMMPropertyName_in != "SNMP"))
      {
        this.buttonDialogHelper.Visible = false;
      }

      if ((stringSecRMMPropertyName_in != "AllowedDirectories") &&
          (stringSecRMMPropertyName_in != "AllowedUsers") &&
          (stringSecRMMPropertyName_in != "AllowedSerialNumbers"))
      {
        groupBoxVariables.Visible = false;
        this.buttonInsertVariable.Visible = false;
        this.buttonInsertVariable.Enabled = false;
        comboBoxVariables.Visible = false;
        comboBoxVariables.Enabled = false;
      }

      // AllowedDirectories keeps the designer's entries ("", UserId, Domain, Computer) and appends
      // two more, while the two branches below clear the list and replace it.
      if (stringSecRMMPropertyName_in == "AllowedDirectories")
      {
        this.comboBoxVariables.Items.Add("AD:User:?");
        this.comboBoxVariables.Items.Add("AD:Computer:?");
      }

      if (stringSecRMMPropertyName_in == "AllowedUsers")
      {
        this.comboBoxVariables.Items.Clear();
        // The " " entry is a blank choice: buttonInsertVariable_Click trims it to empty and
        // inserts nothing.
        this.comboBoxVariables.Items.Add(" ");
        this.comboBoxVariables.Items.Add("AD:Group:?");
        this.comboBoxVariables.Items.Add("Local:Group:?");
      }

      if (stringSecRMMPropertyName_in == "AllowedSerialNumbers")
      {
        this.comboBoxVariables.Items.Clear();
        this.comboBoxVariables.Items.Add(" ");
        this.comboBoxVariables.Items.Add("AD:User:SerialNumber");
        this.comboBoxVariables.Items.Add("AD:Computer:SerialNumber");
      }
      if (stringSecRMMPropertyName_in == "AllowedPrograms")
      {
        this.buttonSafeCopyOrLockDown.Visible = true;
        this.buttonSafeCopyOrLockDown.Text = "SafeCopy";
      }
      else
        if (stringSecRMMPropertyName_in == "AllowedSerialNumbers")
        {
          this.buttonSafeCopyOrLockDown.Visible = true;
          this.buttonSafeCopyOrLockDown.Text = "Lockdown";
        }

      string stringSecRMMPropertyValueToShow = stringSecRMMPropertyValue_in;

      if (
          (stringSecRMMPropertyName_in == "AllowedSerialNumbers") ||
          (stringSecRMMPropertyName_in == "AllowedInternalIds") ||
          (stringSecRMMPropertyName_in == "AllowedUsers")
         )
      {
        this.checkBoxEnforceWhenPluggedIn.Visible = true;
        // Example: "[EnforceWhenPluggedIn]A;B" is shown as "A;B" with the box ticked, while "A;B"
        // is shown as is with the box cleared.
        if( stringSecRMMPropertyValue_in.StartsWith(m_stringEnforceWhenPluggedIn) )
        {
          this.checkBoxEnforceWhenPluggedIn.Checked = true;
          stringSecRMMPropertyValueToShow = stringSecRMMPropertyValue_in.Substring(m_stringEnforceWhenPluggedIn.Length);
        }
        else
        {
          this.checkBoxEnforceWhenPluggedIn.Checked = false;
        }
      }

      labelSecRMMPropertyName.Text = stringSecRMMPropertyName_in;
      textBoxSecRMMPropertyValue.Text = stringSecRMMPropertyValueToShow;
      textBoxSecRMMPropertyValue.Focus();
    }


    /// <summary>
    /// buttonOK has DialogResult.OK, so WinForms sets the form's DialogResult to OK before this
    /// handler runs. Each failure path resets it to None, so the modal dialog stays open for
    /// correction.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      string stringSecRMMPropertyValue = null;
      bool boolOKToSave = true;

      // A box holding only whitespace leaves the value null, which skips both checks below, and
      // null is what SetSecRMMProperty then receives.
      if (textBoxSecRMMPropertyValue.Text.Trim().Length != 0)
      {
        stringSecRMMPropertyValue = textBoxSecRMMPropertyValue.Text.Trim();
      }

      //*** Check for "?". Fail if found.

      if (stringSecRMMPropertyValue != null)
      {
        // The search runs on the untrimmed Text so the index matches box positions. Example: for
        // "<AD:User:?>", ":?>" is found at 8 and the selection moves to 9, which is the '?'. Only
        // the first unresolved token is reported.
        int int32position = textBoxSecRMMPropertyValue.Text.IndexOf(":?>");
        if (int32position != -1)
        {
          int32position++;
          textBoxSecRMMPropertyValue.HideSelection = false;
          textBoxSecRMMPropertyValue.Select(int32position, 1);
          boolOKToSave = false;
          this.DialogResult = DialogResult.None;
          System.Windows.Forms.MessageBox.Show("Please replace the '?' with a property name.");
          textBoxSecRMMPropertyValue.Focus();
        }
      }

      if ((boolOKToSave) && (stringSecRMMPropertyValue != null))
      {
        if (
            (this.labelSecRMMPropertyName.Text == "AllowedSerialNumbers") ||
            (this.labelSecRMMPropertyName.Text == "AllowedInternalIds") ||
            (this.labelSecRMMPropertyName.Text == "AllowedUsers")
           )
        {
          if (checkBoxEnforceWhenPluggedIn.Checked)
          {
            // Checking for the marker first keeps it from being doubled when the user typed it
            // into the box.
            if (!stringSecRMMPropertyValue.StartsWith(m_stringEnforceWhenPluggedIn))
            {
              stringSecRMMPropertyValue = m_stringEnforceWhenPluggedIn + stringSecRMMPropertyValue;
            }
          }
          else
          {
           if (stringSecRMMPropertyValue.StartsWith(m_stringEnforceWhenPluggedIn))
            {
              stringSecRMMPropertyValue = stringSecRMMPropertyValue.Substring(m_stringEnforceWhenPluggedIn.Length);
            }
          }
        }
      }


      if (boolOKToSave)
      {
        if (m_SecRMMWMI == null)
        {
          m_SecRMMWMI = new SecRMMWMI(m_stringCurrentSecRMMDataSourceComputerName, m_stringCurrentSecRMMDataSourceComputerUserId, m_stringCurrentSecRMMDataSourceComputerPassword);
        }

        // Zero is treated as success. The saved value, including any marker, is then written back
        // to the public text box, so the box holds exactly what was saved.
        UInt32 uint32returnStatus = m_SecRMMWMI.SetSecRMMProperty(this.labelSecRMMPropertyName.Text, stringSecRMMPropertyValue);

        if (uint32returnStatus != 0)
        {
          // Nothing was saved, so the dialog is not closed as accepted.
          this.DialogResult = DialogResult.None;
          System.Windows.Forms.MessageBox.Show("Failed.");
        }
        else
        {
          this.textBoxSecRMMPropertyValue.Text = stringSecRMMPropertyValue;
          this.Close();
        }
      }
    }


    private void buttonCancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }


    private void buttonClear_Click(object sender, EventArgs e)
    {
      this.textBoxSecRMMPropertyValue.Text = "";
    }


    /// <summary>
    /// No branch matches other names; Initialize hides the button for them.
    /// </summary>
    private void buttonDialogHelper_Click(object sender, EventArgs e)
    {
      if (this.labelSecRMMPropertyName.Text == "AllowedUsers")
      {
        this.buttonDialogHelper_Click_AllowedUsers(sender, e);
      }
      else
        if (this.labelSecRMMPropertyName.Text == "AllowedPrograms")
        {
          this.buttonDialogHelper_Click_AllowedPrograms(sender, e);
        }
        else
          if (this.labelSecRMMPropertyName.Text == "AllowedDirectories")
          {
            this.buttonDialogHelper_Click_AllowedDirectories(sender, e);
          }
          else
            if (this.labelSecRMMPropertyName.Text == "SNMP")
            {
              this.buttonDialogHelper_Click_SNMP(sender, e);
            }
    }


    private void buttonDialogHelper_Click_AllowedUsers(object sender, EventArgs e)
    {
      SecRMMGetUserData objSecRMMGetUserData = new SecRMMGetUserData();

      // A null result leaves the box unchanged.
      string stringReturnUsers = objSecRMMGetUserData.buttonDialogHelper_Click_AllowedUsers(false, m_stringCurrentSecRMMDataSourceComputerName);
      if (stringReturnUsers != null)
      {
        // There are three cases. An empty box takes the result as is, a selection is replaced by
        // it, and otherwise it is appended after ";". Unlike the directory helper, this branch
        // does not check for a trailing ";".
        if (textBoxSecRMMPropertyValue.Text.Length == 0)
        {
          textBoxSecRMMPropertyValue.Text = stringReturnUsers;
        }
        else
        {
          if (textBoxSecRMMPropertyValue.SelectionLength != 0)
          {
            textBoxSecRMMPropertyValue.SelectedText = stringReturnUsers;
          }
          else
          {
            textBoxSecRMMPropertyValue.Text += ";" + stringReturnUsers;
          }
        }
      }
    }


    private void buttonDialogHelper_Click_AllowedPrograms(object sender, EventArgs e)
    {
      openFileDialog1.CheckFileExists = true;
      if (openFileDialog1.ShowDialog() == DialogResult.OK)
      {
        if (textBoxSecRMMPropertyValue.Text.Length == 0)
        {
          textBoxSecRMMPropertyValue.Text = openFileDialog1.FileName;
        }
        else
        {
          if (textBoxSecRMMPropertyValue.SelectionLength != 0)
          {
            textBoxSecRMMPropertyValue.SelectedText = openFileDialog1.FileName;
          }
          else
          {
            textBoxSecRMMPropertyValue.Text += ";" + openFileDialog1.FileName;
          }
        }
      }
    }


    /// <summary>
    /// Returns the trimmed chosen folder with a trailing backslash, in UNC form when it is on a
    /// network drive. Example: "Z:\Data" on a mapped drive becomes "Z:\Data\" and is then passed to
    /// GetUniversalName. It returns null when the dialog is cancelled, when the selection is blank,
    /// or when the UNC lookup fails.
    /// </summary>
    private string GetPathFromUser()
    {
      string path = null;

      if ((folderBrowserDialog1.ShowDialog() == DialogResult.OK) && (folderBrowserDialog1.SelectedPath.Trim().Length != 0))
      {
        path = folderBrowserDialog1.SelectedPath.Trim();
        DirectoryInfo directoryInfo = null;
        if (!path.EndsWith(@"\"))
        {
          path += @"\";
        }
        // If DirectoryInfo or DriveInfo throws, the exception is swallowed and the path is
        // returned as chosen, with the backslash added.
        try
        {
          directoryInfo = new DirectoryInfo(path);
        }
        catch (Exception e)
        {
          string message = e.Message;
        }
        if (directoryInfo != null)
        {
          if (System.IO.Path.IsPathRooted(directoryInfo.FullName))
          {
            DriveInfo driveInfo = null;
            try
            {
              driveInfo = new DriveInfo(System.IO.Path.GetPathRoot(directoryInfo.FullName));
              if (driveInfo.DriveType == DriveType.Network)
              {
                path = this.GetUniversalName(path);
              }
            } 
            catch (Exception e)
            {
              string message = e.Message;
            }
          }
          else
          {
            // The message is shown, but the path is still returned to the caller.
            System.Windows.Forms.MessageBox.Show("Please specify a complete path.");
          }
        }
      }

      return path;
    }


    private void buttonDialogHelper_Click_AllowedDirectories(object sender, EventArgs e)
    {
      string path = GetPathFromUser();
      if(path != null)
      {            
        if (path != null)
        {
          if (textBoxSecRMMPropertyValue.Text.Length == 0)
          {
            textBoxSecRMMPropertyValue.Text = path;
          }
          else
          {
            if(textBoxSecRMMPropertyValue.SelectionLength != 0)
            {
              textBoxSecRMMPropertyValue.SelectedText = path;
            }
            else
            {
              // This avoids a double separator. "A;" plus "C:\X\" gives "A;C:\X\", and "A" plus
              // "C:\X\" gives the same result.
              if (!textBoxSecRMMPropertyValue.Text.EndsWith(";"))
              {
                textBoxSecRMMPropertyValue.Text += ";";
              }
              textBoxSecRMMPropertyValue.Text += path;
            }
          }
        }
      }
    }


    /// <summary>
    /// Uses the usual two-call pattern. A first call with size zero asks for the required size, and
    /// after ERROR_MORE_DATA a buffer of that size is allocated and the call is repeated. If the
    /// first call returns anything else, no buffer is allocated, and FreeCoTaskMem on IntPtr.Zero
    /// does nothing.
    /// </summary>
    private string GetUniversalName(string localPath)
    {
      string universalPath = null;
      IntPtr lpBuffer = IntPtr.Zero;
      int intReturnCode = 0;

      try
      {
        int lpBufferSize = 0;
        intReturnCode = WNetGetUniversalName(localPath, UNIVERSAL_NAME_INFO_LEVEL, (IntPtr)IntPtr.Size, ref lpBufferSize);

        if (intReturnCode == ERROR_MORE_DATA)
        {
          lpBuffer = Marshal.AllocCoTaskMem(lpBufferSize);

          intReturnCode = WNetGetUniversalName(localPath, UNIVERSAL_NAME_INFO_LEVEL, lpBuffer, ref lpBufferSize);
          if (intReturnCode == NOERROR)
          {
            // The buffer holds the info-level-1 structure, whose first field is a pointer. The
            // string data follows it, so reading starts IntPtr.Size bytes in. The read length is
            // the rest of the buffer, so the text is cut at the first NUL.
            universalPath = Marshal.PtrToStringAnsi(new IntPtr(lpBuffer.ToInt64() + IntPtr.Size), lpBufferSize - IntPtr.Size);
            int index = universalPath.IndexOf('\0');
            if (index >= 0)
            {
              universalPath = universalPath.Substring(0, index);
            }
          }
        }
      }
      finally
      {
        Marshal.FreeCoTaskMem(lpBuffer);
      }

      // The system message for the last error code is shown only when no path was produced and the
      // last call failed; the caller still receives null.
      if( (universalPath == null) && (intReturnCode != 0) )
      {
        Win32Exception e = new Win32Exception(intReturnCode);
        System.Windows.Forms.MessageBox.Show(e.Message);
      }

      return universalPath;
    }


    private void buttonDialogHelper_Click_SNMP(object sender, EventArgs e)
    {
      System.Windows.Forms.MessageBox.Show("call SNMP helper dialog");
    }


    private void buttonInsertVariable_Click(object sender, EventArgs e)
    {
      // This skips the blank first entry and the " " entries.
      if ((this.comboBoxVariables.SelectedItem != null) && (this.comboBoxVariables.SelectedItem.ToString().Trim().Length != 0))
      {
        // Tokens are wrapped in angle brackets, so "UserId" becomes "<UserId>". "AD:User:?"
        // becomes "<AD:User:?>", which buttonOK_Click rejects until the '?' is replaced.
        string stringTokenToInsert = "<" + this.comboBoxVariables.SelectedItem.ToString() + ">";
        this.InsertTextIntoTextBox(stringTokenToInsert);
      }
    }

    private void buttonSafeCopyOrLockdown_Click(object sender, EventArgs e)
    {
      // The button text chosen in Initialize decides the action: SafeCopy for AllowedPrograms,
      // Lockdown for AllowedSerialNumbers.
      if (this.buttonSafeCopyOrLockDown.Text == "SafeCopy")
      {
        this.buttonSafeCopy_Click(sender, e);
      }
      else
        if (this.buttonSafeCopyOrLockDown.Text == "Lockdown")
        {
          // The whole text is selected, but for AllowedSerialNumbers InsertTextIntoTextBox clears
          // the box first, so the value becomes just the lockdown token.
          this.textBoxSecRMMPropertyValue.Select(0, this.textBoxSecRMMPropertyValue.Text.Length);
          this.InsertTextIntoTextBox("secRMM_is_locked_down");
        }
    }


    private void buttonSafeCopy_Click(object sender, EventArgs e)
    {
      // The executable is looked for in a UserUtils folder next to the running assembly. If it is
      // not there, a fixed install path is inserted without checking that it exists.
      string executableDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      string pathsecRMMSafeCopy = executableDir + "\\UserUtils\\";
      string stringSafeCopyPath = pathsecRMMSafeCopy + "secRMMSafeCopy.exe";

      if (!File.Exists(stringSafeCopyPath))
      {
        stringSafeCopyPath = @"C:\Program Files\secRMM\UserUtils\secRMMSafeCopy.exe";
      }

      this.InsertTextIntoTextBox(stringSafeCopyPath);
    }


    /// <summary>
    /// If the text already occurs in the box, that occurrence is selected instead of adding a
    /// duplicate. Otherwise the text is inserted at the caret; any selected text is kept, not
    /// replaced. Except for AllowedDirectories, separators are added where missing. Example: in
    /// "A;B" with the caret at 1, "&lt;UserId&gt;" gets a ";" before it and none after, giving
    /// "A;&lt;UserId&gt;;B". For directories, tokens are inserted bare so they can sit inside a
    /// path.
    /// </summary>
    private void InsertTextIntoTextBox(string stringText_in)
    {
      if ((this.labelSecRMMPropertyName.Text == "AllowedSerialNumbers") && (stringText_in == "secRMM_is_locked_down"))
      {
        // Clearing the text also moves the caret to 0, so the token is inserted alone with no
        // separators.
        this.textBoxSecRMMPropertyValue.Text = "";
      }


      int position = this.textBoxSecRMMPropertyValue.Text.IndexOf(stringText_in);
      if (position == -1)
      {
        int int32selectionStart = this.textBoxSecRMMPropertyValue.SelectionStart;
        bool boolNeedsSemiColonBefore = false;
        bool boolNeedsSemiColonAfter = false;

        if (this.labelSecRMMPropertyName.Text != "AllowedDirectories")
        {
          if ((int32selectionStart != 0) && (this.textBoxSecRMMPropertyValue.Text.Length != 0))
          {
            if (this.textBoxSecRMMPropertyValue.Text[int32selectionStart - 1] != ';')
            {
              boolNeedsSemiColonBefore = true;
            }
          }

          if (int32selectionStart < this.textBoxSecRMMPropertyValue.Text.Length)
          {
            if (this.textBoxSecRMMPropertyValue.Text[int32selectionStart] != ';')
            {
              boolNeedsSemiColonAfter = true;
            }
          }
        }

        this.textBoxSecRMMPropertyValue.Text = this.textBoxSecRMMPropertyValue.Text.Insert(this.textBoxSecRMMPropertyValue.SelectionStart,  (boolNeedsSemiColonBefore ? ";" : "") + stringText_in + (boolNeedsSemiColonAfter ? ";" : ""));
      }
      else
      {
        this.textBoxSecRMMPropertyValue.HideSelection = false;
        this.textBoxSecRMMPropertyValue.Select(position, stringText_in.Length);
      }
    }


    /// <summary>
    /// The value is trimmed, its marker is removed, and it is passed through
    /// CleanInputStringByDeduplicating before being handed to the advanced editor.
    /// </summary>
    private void buttonAdvancedEditor_Click(object sender, EventArgs e)
    {
      string stringCurrentSecRMMDataSourceComputerName = "Computer";
      string stringSecRMMPropertyName_in = this.labelSecRMMPropertyName.Text;
      string stringSecRMMPropertyValue_in = null;

      if (textBoxSecRMMPropertyValue.Text.Trim().Length != 0)
      {
        stringSecRMMPropertyValue_in = textBoxSecRMMPropertyValue.Text.Trim();
      } else
      {
        stringSecRMMPropertyValue_in = "";
      }

      // After OK in the editor the box gets the edited value without the marker. The check box is
      // untouched, so buttonOK_Click still decides whether the marker is added back.
      if (stringSecRMMPropertyValue_in.StartsWith(m_stringEnforceWhenPluggedIn))
      {
        stringSecRMMPropertyValue_in = stringSecRMMPropertyValue_in.Substring(m_stringEnforceWhenPluggedIn.Length);
      }     
         
      stringSecRMMPropertyValue_in = FormForAdvancedEditor.CleanInputStringByDeduplicating(stringSecRMMPropertyValue_in);

      FormForAdvancedEditor objSecRMMOverwriteDialogue = new FormForAdvancedEditor(stringCurrentSecRMMDataSourceComputerName,
                                                                                   stringSecRMMPropertyName_in,
                                                                                   stringSecRMMPropertyValue_in);

      DialogResult dr = objSecRMMOverwriteDialogue.ShowDialog(this);
      if (dr == DialogResult.OK)
      {
        this.textBoxSecRMMPropertyValue.Text = objSecRMMOverwriteDialogue.m_stringPropertyValueAfter;
      }
      
      // Finished is called whatever the editor's result was.
      objSecRMMOverwriteDialogue.Finished();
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
    /// Builds the controls. OK and Cancel carry DialogResult values, so either closes a modal
    /// dialog unless a handler resets DialogResult. The label reads "???" until Initialize sets the
    /// property name. The variables combo is a drop-down list whose blank first item
    /// buttonInsertVariable_Click ignores.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormForTextBoxSecRMMProperties));
      this.buttonOK = new System.Windows.Forms.Button();
      this.labelSecRMMPropertyName = new System.Windows.Forms.Label();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.textBoxSecRMMPropertyValue = new System.Windows.Forms.TextBox();
      this.buttonClear = new System.Windows.Forms.Button();
      this.buttonDialogHelper = new System.Windows.Forms.Button();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.comboBoxVariables = new System.Windows.Forms.ComboBox();
      this.buttonInsertVariable = new System.Windows.Forms.Button();
      this.groupBoxVariables = new System.Windows.Forms.GroupBox();
      this.buttonSafeCopyOrLockDown = new System.Windows.Forms.Button();
      this.checkBoxEnforceWhenPluggedIn = new System.Windows.Forms.CheckBox();
      this.buttonAdvancedEditor = new System.Windows.Forms.Button();
      this.groupBoxVariables.SuspendLayout();
      this.SuspendLayout();

      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(29, 145);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 1;
      this.buttonOK.Text = "&OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);

      this.labelSecRMMPropertyName.AutoSize = true;
      this.labelSecRMMPropertyName.Location = new System.Drawing.Point(26, 37);
      this.labelSecRMMPropertyName.Name = "labelSecRMMPropertyName";
      this.labelSecRMMPropertyName.Size = new System.Drawing.Size(25, 13);
      this.labelSecRMMPropertyName.TabIndex = 4;
      this.labelSecRMMPropertyName.Text = "???";

      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(191, 145);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 3;
      this.buttonCancel.Text = "&Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);

      this.textBoxSecRMMPropertyValue.Location = new System.Drawing.Point(29, 69);
      this.textBoxSecRMMPropertyValue.Name = "textBoxSecRMMPropertyValue";
      this.textBoxSecRMMPropertyValue.Size = new System.Drawing.Size(475, 20);
      this.textBoxSecRMMPropertyValue.TabIndex = 0;

      this.buttonClear.Location = new System.Drawing.Point(110, 145);
      this.buttonClear.Name = "buttonClear";
      this.buttonClear.Size = new System.Drawing.Size(75, 23);
      this.buttonClear.TabIndex = 2;
      this.buttonClear.Text = "Clear";
      this.buttonClear.UseVisualStyleBackColor = true;
      this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);

      this.buttonDialogHelper.Location = new System.Drawing.Point(510, 66);
      this.buttonDialogHelper.Name = "buttonDialogHelper";
      this.buttonDialogHelper.Size = new System.Drawing.Size(32, 23);
      this.buttonDialogHelper.TabIndex = 5;
      this.buttonDialogHelper.Text = "...";
      this.buttonDialogHelper.Click += new System.EventHandler(this.buttonDialogHelper_Click);

      this.comboBoxVariables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxVariables.FormattingEnabled = true;
      this.comboBoxVariables.Items.AddRange(new object[] {
        "",
        "UserId",
        "Domain",
        "Computer"});
      this.comboBoxVariables.Location = new System.Drawing.Point(91, 17);
      this.comboBoxVariables.Name = "comboBoxVariables";
      this.comboBoxVariables.Size = new System.Drawing.Size(121, 21);
      this.comboBoxVariables.TabIndex = 6;

      this.buttonInsertVariable.Location = new System.Drawing.Point(10, 15);
      this.buttonInsertVariable.Name = "buttonInsertVariable";
      this.buttonInsertVariable.Size = new System.Drawing.Size(75, 23);
      this.buttonInsertVariable.TabIndex = 7;
      this.buttonInsertVariable.Text = "Insert";
      this.buttonInsertVariable.UseVisualStyleBackColor = true;
      this.buttonInsertVariable.Click += new System.EventHandler(this.buttonInsertVariable_Click);

      this.groupBoxVariables.Controls.Add(this.buttonInsertVariable);
      this.groupBoxVariables.Controls.Add(this.comboBoxVariables);
      this.groupBoxVariables.Location = new System.Drawing.Point(330, 98);
      this.groupBoxVariables.Name = "groupBoxVariables";
      this.groupBoxVariables.Size = new System.Drawing.Size(218, 44);
      this.groupBoxVariables.TabIndex = 8;
      this.groupBoxVariables.TabStop = false;
      this.groupBoxVariables.Text = "Variables:";

      this.buttonSafeCopyOrLockDown.Location = new System.Drawing.Point(420, 40);
      this.buttonSafeCopyOrLockDown.Name = "buttonSafeCopyOrLockDown";
      this.buttonSafeCopyOrLockDown.Size = new System.Drawing.Size(84, 23);
      this.buttonSafeCopyOrLockDown.TabIndex = 11;
      this.buttonSafeCopyOrLockDown.Text = "SafeCopy";
      this.buttonSafeCopyOrLockDown.UseVisualStyleBackColor = true;
      this.buttonSafeCopyOrLockDown.Visible = false;
      this.buttonSafeCopyOrLockDown.Click += new System.EventHandler(this.buttonSafeCopyOrLockdown_Click);

      this.checkBoxEnforceWhenPluggedIn.AutoSize = true;
      this.checkBoxEnforceWhenPluggedIn.Location = new System.Drawing.Point(325, 12);
      this.checkBoxEnforceWhenPluggedIn.Name = "checkBoxEnforceWhenPluggedIn";
      this.checkBoxEnforceWhenPluggedIn.Size = new System.Drawing.Size(179, 17);
      this.checkBoxEnforceWhenPluggedIn.TabIndex = 12;
      this.checkBoxEnforceWhenPluggedIn.Text = "Enforce when device plugged in";
      this.checkBoxEnforceWhenPluggedIn.UseVisualStyleBackColor = true;
      this.checkBoxEnforceWhenPluggedIn.Visible = false;

      this.buttonAdvancedEditor.Location = new System.Drawing.Point(446, 145);
      this.buttonAdvancedEditor.Name = "buttonAdvancedEditor";
      this.buttonAdvancedEditor.Size = new System.Drawing.Size(96, 23);
      this.buttonAdvancedEditor.TabIndex = 13;
      this.buttonAdvancedEditor.Text = "Advanced Editor";
      this.buttonAdvancedEditor.UseVisualStyleBackColor = true;
      this.buttonAdvancedEditor.Click += new System.EventHandler(this.buttonAdvancedEditor_Click);

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(560, 174);
      this.Controls.Add(this.buttonAdvancedEditor);
      this.Controls.Add(this.checkBoxEnforceWhenPluggedIn);
      this.Controls.Add(this.buttonSafeCopyOrLockDown);
      this.Controls.Add(this.groupBoxVariables);
      this.Controls.Add(this.buttonDialogHelper);
      this.Controls.Add(this.buttonClear);
      this.Controls.Add(this.textBoxSecRMMPropertyValue);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.labelSecRMMPropertyName);
      this.Controls.Add(this.buttonOK);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "FormForTextBoxSecRMMProperties";
      this.Text = "secRMM Property";
      this.Load += new System.EventHandler(this.FormForTextBoxSecRMMProperties_Load);
      this.groupBoxVariables.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
