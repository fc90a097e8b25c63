/*
 * Builds a fixed dialog of six labelled input rows plus OK and Cancel, and its public text boxes
 * and pickers hold the result once the dialog closes with OK. InitializeComponent creates each
 * control, and AddRow places every label and control pair and adds them to the form. Enter and
 * Escape trigger OK and Cancel, and the secret box masks what is typed.
 */
using System;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
  // Asks for the Azure sign-in (tenant, Log Analytics workspace, Entra app id and secret) and the date-time range
  // read by secRMMCore.GetAzureLogUsingFilter.
  public class secRMMGetDataFromAzureLog : Form
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Label labelAzureTenantId;
    private System.Windows.Forms.Label labelAzureLogAnalyticsWorkspaceId;
    private System.Windows.Forms.Label labelAzureEntraAppId;
    private System.Windows.Forms.Label labelAzureEntraAppSecret;
    private System.Windows.Forms.Label labelFrom;
    private System.Windows.Forms.Label labelTo;
    public System.Windows.Forms.TextBox textBoxAzureTenantId;
    public System.Windows.Forms.TextBox textBoxAzureLogAnalyticsWorkspaceId;
    public System.Windows.Forms.TextBox textBoxAzureEntraAppId;
    public System.Windows.Forms.TextBox textBoxAzureEntraAppSecret;
    public System.Windows.Forms.DateTimePicker dateTimePickerFrom;
    public System.Windows.Forms.DateTimePicker dateTimePickerTo;

    public secRMMGetDataFromAzureLog()
    {
      InitializeComponent();

      // Default range: the last day.
      this.dateTimePickerTo.Value = DateTime.Now;
      // From is taken from To after To is set, so both come from one DateTime.Now reading; for
      // example, To at 10:00 gives From at 10:00 the day before.
      this.dateTimePickerFrom.Value = this.dateTimePickerTo.Value.AddDays(-1);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void AddRow(System.Windows.Forms.Label label, string stringText, System.Windows.Forms.Control control, int intRow)
    {
      label.AutoSize = true;
      // Each row sits 28 pixels below the one before, with the label 3 pixels lower than its
      // control to line up the text; row 5 puts the To label at y=155 and its picker at 152, which
      // ends above the buttons at 185.
      label.Location = new System.Drawing.Point(12, 15 + intRow * 28);
      label.Text = stringText;
      control.Location = new System.Drawing.Point(190, 12 + intRow * 28);
      control.Size = new System.Drawing.Size(300, 20);
      // The tab order follows the row index (0 to 5), which is why OK and Cancel take 6 and 7.
      control.TabIndex = intRow;
      this.Controls.Add(label);
      this.Controls.Add(control);
    }

    private void InitializeComponent()
    {
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.labelAzureTenantId = new System.Windows.Forms.Label();
      this.labelAzureLogAnalyticsWorkspaceId = new System.Windows.Forms.Label();
      this.labelAzureEntraAppId = new System.Windows.Forms.Label();
      this.labelAzureEntraAppSecret = new System.Windows.Forms.Label();
      this.labelFrom = new System.Windows.Forms.Label();
      this.labelTo = new System.Windows.Forms.Label();
      this.textBoxAzureTenantId = new System.Windows.Forms.TextBox();
      this.textBoxAzureLogAnalyticsWorkspaceId = new System.Windows.Forms.TextBox();
      this.textBoxAzureEntraAppId = new System.Windows.Forms.TextBox();
      this.textBoxAzureEntraAppSecret = new System.Windows.Forms.TextBox();
      this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
      this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
      this.SuspendLayout();

      this.textBoxAzureTenantId.Name = "textBoxAzureTenantId";
      this.textBoxAzureLogAnalyticsWorkspaceId.Name = "textBoxAzureLogAnalyticsWorkspaceId";
      this.textBoxAzureEntraAppId.Name = "textBoxAzureEntraAppId";
      this.textBoxAzureEntraAppSecret.Name = "textBoxAzureEntraAppSecret";
      this.textBoxAzureEntraAppSecret.UseSystemPasswordChar = true;
      this.dateTimePickerFrom.Name = "dateTimePickerFrom";
      this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dateTimePickerFrom.CustomFormat = "MM/dd/yyyy HH:mm:ss";
      this.dateTimePickerTo.Name = "dateTimePickerTo";
      this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dateTimePickerTo.CustomFormat = "MM/dd/yyyy HH:mm:ss";

      AddRow(this.labelAzureTenantId, "Azure Tenant Id:", this.textBoxAzureTenantId, 0);
      AddRow(this.labelAzureLogAnalyticsWorkspaceId, "Log Analytics Workspace Id:", this.textBoxAzureLogAnalyticsWorkspaceId, 1);
      AddRow(this.labelAzureEntraAppId, "Entra App Id:", this.textBoxAzureEntraAppId, 2);
      AddRow(this.labelAzureEntraAppSecret, "Entra App Secret:", this.textBoxAzureEntraAppSecret, 3);
      AddRow(this.labelFrom, "From:", this.dateTimePickerFrom, 4);
      AddRow(this.labelTo, "To:", this.dateTimePickerTo, 5);

      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(334, 185);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 6;
      this.buttonOK.Text = "&OK";
      this.buttonOK.UseVisualStyleBackColor = true;

      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(415, 185);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 7;
      this.buttonCancel.Text = "&Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;

      this.AcceptButton = this.buttonOK;
      this.CancelButton = this.buttonCancel;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(504, 220);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "secRMMGetDataFromAzureLog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Get data from Azure Log";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
