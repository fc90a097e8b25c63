/*
 * The dialog is built with the data source computer's connection details, filled by Initialize
 * with a setting's name and its grid value, then shown modally. OK writes the checkbox state
 * through SecRMMWMI.SetSecRMMProperty and uses the checkbox's text as the property name.
 */
using System;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
  /// <summary>
  /// Editor for one on/off setting. OK saves "-1" for on and "0" for off, the values the
  /// provider's GetProperties reads back as "on" and "".
  /// </summary>
  public class FormForCheckBoxSecRMMProperties : Form
  {
    private string m_stringCurrentSecRMMDataSourceComputerName = null;
    private string m_stringCurrentSecRMMDataSourceComputerUserId = null;
    private string m_stringCurrentSecRMMDataSourceComputerPassword = "";

    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// This is public so the caller can read Checked after the dialog returns OK.
    /// </summary>
    public System.Windows.Forms.CheckBox checkBoxSecRMMPropertyValue;


    public FormForCheckBoxSecRMMProperties(string stringSecRMMDataSourceComputerName_in, string stringSecRMMDataSourceComputerUserId_in, string stringSecRMMDataSourceComputerPassword_in)
    {
      InitializeComponent();

      m_stringCurrentSecRMMDataSourceComputerName = stringSecRMMDataSourceComputerName_in;
      m_stringCurrentSecRMMDataSourceComputerUserId = stringSecRMMDataSourceComputerUserId_in;
      m_stringCurrentSecRMMDataSourceComputerPassword = stringSecRMMDataSourceComputerPassword_in;
    }


    /// <summary>
    /// The value is the grid's form: "on" for set, anything else for cleared.
    /// </summary>
    public void Initialize(string stringSecRMMPropertyName_in, string stringSecRMMPropertyValue_in)
    {
      // The label doubles as the property name that OK sends, so it must stay exactly the
      // setting's name.
      this.checkBoxSecRMMPropertyValue.Text = stringSecRMMPropertyName_in;
      // The comparison is exact, so "On", "" or null all leave the box cleared.
      this.checkBoxSecRMMPropertyValue.Checked = (stringSecRMMPropertyValue_in == "on");
    }


    /// <summary>
    /// The OK button already sets the form's DialogResult to OK before Click runs. Setting it back
    /// to None here stops the form from closing.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      SecRMMWMI secRMMWMI = new SecRMMWMI(m_stringCurrentSecRMMDataSourceComputerName, m_stringCurrentSecRMMDataSourceComputerUserId, m_stringCurrentSecRMMDataSourceComputerPassword);

      // A status of 0 counts as saved. Any other value fails at the check below.
      UInt32 uint32returnStatus = secRMMWMI.SetSecRMMProperty(this.checkBoxSecRMMPropertyValue.Text, this.checkBoxSecRMMPropertyValue.Checked ? "-1" : "0");

      if (uint32returnStatus != 0)
      {
        // Keeps the dialog open so the caller does not show a value that was not saved.
        this.DialogResult = DialogResult.None;
        System.Windows.Forms.MessageBox.Show("Failed.");
      }
    }


    private void InitializeComponent()
    {
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.checkBoxSecRMMPropertyValue = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();

      this.checkBoxSecRMMPropertyValue.AutoSize = true;
      this.checkBoxSecRMMPropertyValue.Location = new System.Drawing.Point(29, 30);
      this.checkBoxSecRMMPropertyValue.Name = "checkBoxSecRMMPropertyValue";
      this.checkBoxSecRMMPropertyValue.TabIndex = 0;
      this.checkBoxSecRMMPropertyValue.Text = "???";

      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(29, 75);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 1;
      this.buttonOK.Text = "&OK";
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);

      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(110, 75);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = "&Cancel";

      this.AcceptButton = this.buttonOK;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(300, 110);
      this.Controls.Add(this.checkBoxSecRMMPropertyValue);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.Name = "FormForCheckBoxSecRMMProperties";
      this.Text = "secRMM Property";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
