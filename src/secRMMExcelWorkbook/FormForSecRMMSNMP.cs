/*
 * Edits one SNMP setting that is stored as a single newline-separated string of fourteen fields,
 * and writes it back through the SecRMMWMI object. Initialize reads the fields into the controls
 * by fixed position. UpdateSecRMMSNMPProperties rebuilds the string in the same order, fills blank
 * fields with defaults or a single space, and stores it under the name "SNMP". Every field's
 * change handler enables Apply and disables the test-trap button, so a test trap can be sent only
 * for values that Initialize loaded or that a successful Apply saved. Show command turns the
 * current control values into an snmptrap command line, writes it to a temporary file and opens
 * that file in Notepad.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using System.Text;
using System.IO;

namespace secRMMExcelWorkbook
{
	public class FormForSecRMMSNMP : System.Windows.Forms.Form
	{
		/// <summary>
		/// Fourteen of these controls hold the stored values: the enable check box plus thirteen
		/// text and combo boxes. Their order in the stored string is set by Initialize and
		/// UpdateSecRMMSNMPProperties, not by the order declared here.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxEnableSecRMMSNMP;
		private System.Windows.Forms.ComboBox comboBoxSNMPVersion;
		private System.Windows.Forms.Label labelSNMPVersion;
		private System.Windows.Forms.Label labelSNMPWriteCommunityName;
		private System.Windows.Forms.TextBox textBoxSNMPWriteCommunityName;
		private System.Windows.Forms.Label labelTrapDestination;
		private System.Windows.Forms.TextBox textBoxTrapDestination;
		private System.Windows.Forms.GroupBox groupBoxSNMPv3;
		private System.Windows.Forms.Label labelSecurityEngineId;
		private System.Windows.Forms.Label labelSecurityName;
		private System.Windows.Forms.Label labelSecurityLevel;
		private System.Windows.Forms.Label labelPrivacyProtocolPassPhrase;
		private System.Windows.Forms.Label labelPrivacyProtocol;
		private System.Windows.Forms.Label labelAuthenticationProtocolPassPhrase;
		private System.Windows.Forms.Label labelAuthenticationProtocol;
		private System.Windows.Forms.Label labelSNMPv3ContextName;
		private System.Windows.Forms.GroupBox groupBoxSNMPv1v2c;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonSendTestTrap;
		private System.Windows.Forms.TextBox textBoxSNMPv3SecurityEngineId;
		private System.Windows.Forms.TextBox textBoxSNMPv3SecurityUserName;
		private System.Windows.Forms.ComboBox comboBoxSNMPv3SecurityLevel;
		private System.Windows.Forms.TextBox textBoxSNMPv3PrivacyProtocolPassPhrase;
		private System.Windows.Forms.ComboBox comboBoxSNMPv3PrivacyProtocol;
		private System.Windows.Forms.TextBox textBoxSNMPv3AuthenticationProtocolPassPhrase;
		private System.Windows.Forms.ComboBox comboBoxSNMPv3AuthenticationProtocol;
		private System.Windows.Forms.TextBox textBoxSNMPv3ContextName;
		private System.Windows.Forms.Label labelTypeOfNotification;
		private System.Windows.Forms.ComboBox comboBoxTypeOfNotification;

		/// <summary>
		/// Set once by the constructor and used without a null check, both to write the "SNMP"
		/// property and to send the test trap.
		/// </summary>
		private SecRMMWMI m_SecRMMWMI = null;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.TextBox textBoxSNMPv3ContextEngineId;
        /// <summary>
        /// Despite its generic name, this label captions the context engine id box, with the text
        /// "Context Engine Id: [-E]".
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonShowCommand;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run before anything touches the controls. The stored values are
        /// loaded by a separate call to Initialize, not here.
        /// </summary>
        public FormForSecRMMSNMP( SecRMMWMI SecRMMWMI_in ) 
		{
			InitializeComponent();
			m_SecRMMWMI = SecRMMWMI_in;
		}


		/// <summary>
		/// A null or empty value skips parsing, so the controls keep their designer state:
		/// unchecked and blank. Focus and button state are still set. Field order is: enable,
		/// version, destination, notification type, write community, context name, auth protocol,
		/// auth pass phrase, privacy protocol, privacy pass phrase, security level, user name,
		/// security engine id, context engine id.
		/// </summary>
		public void Initialize( string stringSecRMMPropertyName_in, string stringSecRMMPropertyValue_in ) 
		{
			if( null != stringSecRMMPropertyValue_in )
			{
				if( 0 != stringSecRMMPropertyValue_in.Length )
				{
					// Parse the string 
					string[] dataItems = stringSecRMMPropertyValue_in.Split( new string[] { "\n" }, System.StringSplitOptions.None );

					int i = 0;
					try
					{

						// Only the exact text "true" checks the box. Any other first field leaves
						// it unchecked, since nothing here unchecks it.
						if( dataItems[i++] == "true" ) 
						{
							checkBoxEnableSecRMMSNMP.Checked = true;
						}
						comboBoxSNMPVersion.Text = dataItems[i++];
						textBoxTrapDestination.Text = dataItems[i++];
						comboBoxTypeOfNotification.Text = dataItems[i++];
						textBoxSNMPWriteCommunityName.Text = dataItems[i++];
						textBoxSNMPv3ContextName.Text = dataItems[i++];
						comboBoxSNMPv3AuthenticationProtocol.Text = dataItems[i++];
						textBoxSNMPv3AuthenticationProtocolPassPhrase.Text = dataItems[i++];
						comboBoxSNMPv3PrivacyProtocol.Text = dataItems[i++];
						textBoxSNMPv3PrivacyProtocolPassPhrase.Text = dataItems[i++];
						comboBoxSNMPv3SecurityLevel.Text = dataItems[i++];
						textBoxSNMPv3SecurityUserName.Text = dataItems[i++];
						textBoxSNMPv3SecurityEngineId.Text = dataItems[i++];
						textBoxSNMPv3ContextEngineId.Text = dataItems[i++];
					}
					catch( Exception e ) 
					{
						// Fields read before the failure keep their new values. The index shown is
						// one past the slot that failed, because i++ runs before the bounds check.
						// For example, with only three items, reading slot 3 moves i to 4 and then
						// throws, so the message shows "Index=4".
						MessageBox.Show(
							e.Message + "\nIndex=" + i 
							);
					}				
				}
			}
			checkBoxEnableSecRMMSNMP.Focus(); 
			
			// Setting Text above fires the change handlers, which enable Apply. Apply is turned
			// off again here so that freshly loaded values are not treated as unsaved edits.
			buttonApply.Enabled  = false;

			// The test trap is offered only when something was loaded, because an all-blank form
			// produces no stored setting.
			buttonSendTestTrap.Enabled = ! AllValuesCleared();

		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Apply is enabled only after an edit or Clear, so OK writes the setting only when
			// there are unsaved changes. Otherwise it just closes.
			if( buttonApply.Enabled )
			{
				uint uintRes;

				uintRes = UpdateSecRMMSNMPProperties();
				if( 0 != uintRes )
				{
					// buttonOK has DialogResult OK; clearing it keeps the modal dialog open.
					DialogResult = DialogResult.None;
					MessageBox.Show(
						"Failed."  
						);
				}
				else 
				{
					Close();
				}
			}
			else 
			{
				Close();
			}
		}

		/// <summary>
		/// On failure, Apply stays enabled so the same values can be saved again. On success, both
		/// buttons return to the state Initialize leaves them in.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			uint uintRes;

			
			uintRes = UpdateSecRMMSNMPProperties();
			if( 0 != uintRes )
			{
				MessageBox.Show(
					"Failed."  
					);
			}
			else 
			{
				buttonApply.Enabled  = false;

				buttonSendTestTrap.Enabled = ! AllValuesCleared();
			}
			
		}

		/// <summary>
		/// The check uses the raw Text, not trimmed text. A box holding only spaces therefore
		/// counts as not cleared, and UpdateSecRMMSNMPProperties then trims it to empty and applies
		/// that field's default.
		/// </summary>
		private bool AllValuesCleared()
		{
			return ( 
				( false == checkBoxEnableSecRMMSNMP.Checked )
				&&
				( "" == comboBoxSNMPVersion.Text )
				&&
				( "" == textBoxTrapDestination.Text ) 
				&&
				( "" == comboBoxTypeOfNotification.Text ) 
				&&
				( "" == textBoxSNMPWriteCommunityName.Text ) 
				&&
				( "" == textBoxSNMPv3ContextName.Text ) 
				&&
				( "" == comboBoxSNMPv3AuthenticationProtocol.Text ) 
				&&
				( "" == textBoxSNMPv3AuthenticationProtocolPassPhrase.Text )
				&&
				( "" == comboBoxSNMPv3PrivacyProtocol.Text )
				&&
				( "" == textBoxSNMPv3PrivacyProtocolPassPhrase.Text )
				&&
				( "" == comboBoxSNMPv3SecurityLevel.Text )
				&&
				( "" == textBoxSNMPv3SecurityUserName.Text ) 
				&&
				( "" == textBoxSNMPv3SecurityEngineId.Text ) 
				&&
				( "" == textBoxSNMPv3ContextEngineId.Text ) 
				);
		}

		/// <summary>
		/// Returns whatever SetSecRMMProperty returns. Both callers treat 0 as success and anything
		/// else as failure.
		/// </summary>
		private uint UpdateSecRMMSNMPProperties() 
		{

			string stringSecRMMSNMPSetting = null;

			uint uintRes;

			// When every field is blank, the setting string stays null and null is what gets
			// stored, rather than a string of empty fields.
			if( ! AllValuesCleared() ) 
			{
				string stringSNMPVersion = comboBoxSNMPVersion.Text.Trim();
				string stringSNMPTrapDestination = textBoxTrapDestination.Text.Trim();
				string stringNotificationType = comboBoxTypeOfNotification.Text.Trim();

				string stringSNMPWriteCommunityName = textBoxSNMPWriteCommunityName.Text.Trim();

				string stringSNMPv3ContextName = textBoxSNMPv3ContextName.Text.Trim();
				string stringSNMPv3AuthenticationProtocol = comboBoxSNMPv3AuthenticationProtocol.Text.Trim();
				string stringSNMPv3AuthenticationProtocolPassPhrase = textBoxSNMPv3AuthenticationProtocolPassPhrase.Text.Trim();
				string stringSNMPv3PrivacyProtocol = comboBoxSNMPv3PrivacyProtocol.Text.Trim();
				string stringSNMPv3PrivacyProtocolPassPhrase = textBoxSNMPv3PrivacyProtocolPassPhrase.Text.Trim();
				string stringSNMPv3SecurityLevel = comboBoxSNMPv3SecurityLevel.Text.Trim();
				string stringSNMPv3SecurityUserName = textBoxSNMPv3SecurityUserName.Text.Trim();
				string stringSNMPv3SecurityEngineId = textBoxSNMPv3SecurityEngineId.Text.Trim();
				string stringSNMPv3ContextEngineId = textBoxSNMPv3ContextEngineId.Text.Trim();

				// An empty version is stored as "1" and an empty notification type as "Trap". Only
				// the destination's default is also written back into its control.
				if( 0 == stringSNMPVersion.Length ) 
				{
					stringSNMPVersion = "1";
				}

				if( 0 == stringSNMPTrapDestination.Length ) 
				{
					// Writing the default back fires the destination's change handler, which
					// enables Apply. buttonApply_Click disables it again right after this method
					// succeeds.
					stringSNMPTrapDestination = "localhost";
					textBoxTrapDestination.Text = stringSNMPTrapDestination ;
				}

				if( 0 == stringNotificationType.Length ) 
				{
					stringNotificationType = "Trap";
				}

				if( 0 == stringSNMPWriteCommunityName.Length ) 
				{
					// Each blank optional field is stored as one space instead of nothing. Trim
					// turns that space back into empty on the next save, and it becomes one space
					// again, so a load-and-save round trip leaves the stored value unchanged.
					stringSNMPWriteCommunityName = " ";
				}

				if( 0 == stringSNMPv3ContextName.Length ) 
				{
					stringSNMPv3ContextName = " ";
				}

				if( 0 == stringSNMPv3AuthenticationProtocol.Length ) 
				{
					stringSNMPv3AuthenticationProtocol = " ";
				}
				if( 0 == stringSNMPv3AuthenticationProtocolPassPhrase.Length ) 
				{
					stringSNMPv3AuthenticationProtocolPassPhrase = " ";
				}
				if( 0 == stringSNMPv3PrivacyProtocol.Length ) 
				{
					stringSNMPv3PrivacyProtocol = " ";
				}
				if( 0 == stringSNMPv3PrivacyProtocolPassPhrase.Length ) 
				{
					stringSNMPv3PrivacyProtocolPassPhrase = " ";
				}
				if( 0 == stringSNMPv3SecurityLevel.Length ) 
				{
					stringSNMPv3SecurityLevel = " ";
				}
				if( 0 == stringSNMPv3SecurityUserName.Length ) 
				{
					stringSNMPv3SecurityUserName = " ";
				}
				if( 0 == stringSNMPv3SecurityEngineId.Length ) 
				{
					stringSNMPv3SecurityEngineId = " ";
				}
				if( 0 == stringSNMPv3ContextEngineId.Length ) 
				{
					stringSNMPv3ContextEngineId = " ";
				}


				// The write order here must match the read order in Initialize exactly. Moving or
				// inserting a field in only one place shifts every later field. The newline after
				// the last field makes Split return fifteen items, with an empty last one that
				// Initialize never reads.
				stringSecRMMSNMPSetting = (true == checkBoxEnableSecRMMSNMP.Checked) ? "true" : "false";
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPVersion;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPTrapDestination;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringNotificationType;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPWriteCommunityName;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3ContextName;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3AuthenticationProtocol;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3AuthenticationProtocolPassPhrase;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3PrivacyProtocol;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3PrivacyProtocolPassPhrase;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3SecurityLevel;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3SecurityUserName;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3SecurityEngineId;
				stringSecRMMSNMPSetting += "\n";
				stringSecRMMSNMPSetting += stringSNMPv3ContextEngineId;
				stringSecRMMSNMPSetting += "\n";
			}

			// Whether or not the form was cleared, the result goes to the same property name. In
			// the cleared case the value is null.
			uintRes = m_SecRMMWMI.SetSecRMMProperty( "SNMP", stringSecRMMSNMPSetting );

			return uintRes;

		}

		/// <summary>
		/// Setting the values fires the change handlers only for controls whose value actually
		/// changes. The explicit button settings at the end make the result the same even when the
		/// form was already blank.
		/// </summary>
		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			checkBoxEnableSecRMMSNMP.Checked = false;
			comboBoxSNMPVersion.Text = "";
			textBoxTrapDestination.Text = "";
			comboBoxTypeOfNotification.Text = "";
			textBoxSNMPWriteCommunityName.Text = "";
			textBoxSNMPv3ContextName.Text = "";
			comboBoxSNMPv3AuthenticationProtocol.Text = "";
			textBoxSNMPv3AuthenticationProtocolPassPhrase.Text = "";
			comboBoxSNMPv3PrivacyProtocol.Text = "";
			textBoxSNMPv3PrivacyProtocolPassPhrase.Text = "";
			comboBoxSNMPv3SecurityLevel.Text = "";
			textBoxSNMPv3SecurityUserName.Text = "";
			textBoxSNMPv3SecurityEngineId.Text = "";
			textBoxSNMPv3ContextEngineId.Text = "";

			buttonApply.Enabled  = true;

			buttonSendTestTrap.Enabled = false;

		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The return value of TestSNMPTrap is not checked. The confirmation below appears in every
		/// case and names the destination exactly as typed, without the "localhost" default.
		/// </summary>
		private void buttonSendTestTrap_Click(object sender, EventArgs e)
		{
			m_SecRMMWMI.TestSNMPTrap(
				"SNMP test trap generated by user " 
				+ WindowsIdentity.GetCurrent().Name
				+ " on computer " + System.Environment.MachineName
				+ " sent to " + this.textBoxTrapDestination.Text );
			MessageBox.Show( "Test trap sent to " + this.textBoxTrapDestination.Text, "SNMP" );
		}

        private void buttonShowCommand_Click(object sender, EventArgs e)
        {
            // The command is built from the live control values, trimmed, whether or not they have
            // been applied. Example trace with Inform, version 2c, community "public" and
            // destination "host1": snmptrap -Ci -v 2c -c public -d host1 0
            // .1.3.6.1.4.1.38865.0.301, followed by the fixed variable binding
            // ".1.3.6.1.4.1.38865.0.1.0 s EXTERNAL".
            StringBuilder stringBuilderCommandLine = new StringBuilder( "snmptrap" );

            const string stringTypeOfNotificationOption = "-Ci";
            const string stringSNMPVersionOption = "-v";
            const string stringSNMPWriteCommunityOption = "-c";
            const string stringSNMPTrapDestinationOption = "-d";
            const string stringSNMPSysUpTime = "0";
            const string stringSNMPEnterpriseOid = ".1.3.6.1.4.1.38865.0.301";
            
            const string stringSNMPv3ContextNameOption = "-n";
            const string stringSNMPv3AuthenticationProtocolOption = "-a";
            const string stringSNMPv3AuthenticationProtocolPassPhraseOption = "-A";
            const string stringSNMPv3PrivacyProtocolOption = "-x";
            const string stringSNMPv3PrivacyProtocolPassPhraseOption = "-X";
            const string stringSNMPv3SecurityLevelOption = "-l";
            const string stringSNMPv3SecurityUserNameOption = "-u";
            const string stringSNMPv3SecurityEngineIdOption = "-e";
            const string stringSNMPv3ContextEngineidOption = "-E";


            // "-Ci" is added only for a non-blank type other than "Trap". Because the combo box is
            // a drop-down list, that means "Inform".
            if ( 0 != comboBoxTypeOfNotification.Text.Trim().Length )
            {
                if( "Trap" != comboBoxTypeOfNotification.Text )
                {
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringTypeOfNotificationOption);
                }
            }

            string stringSNMPVersion = comboBoxSNMPVersion.Text.Trim();
            if (0 != stringSNMPVersion.Length)
            {
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPVersionOption);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPVersion.Trim());
            }

            // An empty destination falls back to "localhost", the same default
            // UpdateSecRMMSNMPProperties stores.
            string stringSNMPTrapDestination = textBoxTrapDestination.Text.Trim();
            if (0 == stringSNMPTrapDestination.Length)
            {
                stringSNMPTrapDestination = "localhost";
            }

            // Every version except "3", including a blank one, gets the community and destination
            // right after the version. A blank version then matches none of the branches below and
            // ends with only the variable binding.
            if( "3" != stringSNMPVersion )
            {
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPWriteCommunityOption);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(textBoxSNMPWriteCommunityName.Text.Trim());
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPTrapDestinationOption);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPTrapDestination);
            }
            

            // Version 1 appends five trap fields after the destination: the enterprise OID, the
            // agent address, the generic trap type "6", the specific trap type "0", and then
            // sysUpTime "0".
            if ("1" == stringSNMPVersion)
            {
                string stringSNMPHostAddress = "127.0.0.1";
                string stringSNMPGenericTrapType = "6";
                string stringSNMPSpecificTrapType = "0";

                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPEnterpriseOid);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPHostAddress);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPGenericTrapType);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPSpecificTrapType);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPSysUpTime);
            }
            else if ( "2c" == stringSNMPVersion ) 
            {
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPSysUpTime);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPEnterpriseOid);
            }
            else if ( "3" == stringSNMPVersion )
            {
                // The context name and the two pass phrases are trimmed first, so only inner
                // spaces trigger the double quotes. For example, "my pass" becomes "\"my pass\"".
                // The other version 3 values are appended as typed.
                string stringSNMPv3ContextName = textBoxSNMPv3ContextName.Text.Trim();
                if( 0 != stringSNMPv3ContextName.Length )
                {
                    if ( -1 != stringSNMPv3ContextName.IndexOf(" ") )
                    {
                        stringSNMPv3ContextName = "\"" + stringSNMPv3ContextName + "\"";
                    }

                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3ContextNameOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3ContextName);
                }

                string stringSNMPv3AuthenticationProtocol = comboBoxSNMPv3AuthenticationProtocol.Text.Trim();
                if( 0 != stringSNMPv3AuthenticationProtocol.Length )
                {
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3AuthenticationProtocolOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3AuthenticationProtocol);
                }

                string stringSNMPv3AuthenticationProtocolPassPhrase = textBoxSNMPv3AuthenticationProtocolPassPhrase.Text.Trim();
                if (0 != stringSNMPv3AuthenticationProtocolPassPhrase.Length)
                {
                    if (-1 != stringSNMPv3AuthenticationProtocolPassPhrase.IndexOf(" "))
                    {
                        stringSNMPv3AuthenticationProtocolPassPhrase = "\"" + stringSNMPv3AuthenticationProtocolPassPhrase + "\"";
                    }

                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3AuthenticationProtocolPassPhraseOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3AuthenticationProtocolPassPhrase);
                }

                string stringSNMPv3PrivacyProtocol = comboBoxSNMPv3PrivacyProtocol.Text.Trim();
                if (0 != stringSNMPv3PrivacyProtocol.Length)
                {
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3PrivacyProtocolOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3PrivacyProtocol);
                }

                string stringSNMPv3PrivacyProtocolPassPhrase = textBoxSNMPv3PrivacyProtocolPassPhrase.Text.Trim();
                if (0 != stringSNMPv3PrivacyProtocolPassPhrase.Length)
                {
                    if (-1 != stringSNMPv3PrivacyProtocolPassPhrase.IndexOf(" "))
                    {
                        stringSNMPv3PrivacyProtocolPassPhrase = "\"" + stringSNMPv3PrivacyProtocolPassPhrase + "\"";
                    }

                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3PrivacyProtocolPassPhraseOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3PrivacyProtocolPassPhrase);
                }

                string stringSNMPv3SecurityLevel = comboBoxSNMPv3SecurityLevel.Text.Trim();
                if (0 != stringSNMPv3SecurityLevel.Length)
                {
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3SecurityLevelOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3SecurityLevel);
                }

                string stringSNMPv3SecurityUserName = textBoxSNMPv3SecurityUserName.Text.Trim();
                if (0 != stringSNMPv3SecurityUserName.Length)
                {
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3SecurityUserNameOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3SecurityUserName);
                }

                string stringSNMPv3SecurityEngineId = textBoxSNMPv3SecurityEngineId.Text.Trim();
                if (0 != stringSNMPv3SecurityEngineId.Length)
                {
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3SecurityEngineIdOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3SecurityEngineId);
                }

                string stringSNMPv3ContextEngineId = textBoxSNMPv3ContextEngineId.Text.Trim();
                if (0 != stringSNMPv3ContextEngineId.Length)
                {
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3ContextEngineidOption);
                    stringBuilderCommandLine.Append(" ");
                    stringBuilderCommandLine.Append(stringSNMPv3ContextEngineId);
                }

                // For version 3 the destination comes after all the security options and is
                // followed by the uptime "0" and the enterprise OID, the same tail order used for
                // 2c.
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPTrapDestinationOption);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPTrapDestination);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPSysUpTime);
                stringBuilderCommandLine.Append(" ");
                stringBuilderCommandLine.Append(stringSNMPEnterpriseOid);

            }

            // This variable binding is appended for every version: the OID, the type letter "s"
            // and the value "EXTERNAL".
            string stringValueType = "s";
            string stringVariableOID = ".1.3.6.1.4.1.38865.0.1.0";
            string stringVariableData = "EXTERNAL";

            stringBuilderCommandLine.Append(" ");
            stringBuilderCommandLine.Append(stringVariableOID);
            stringBuilderCommandLine.Append(" ");
            stringBuilderCommandLine.Append(stringValueType);
            stringBuilderCommandLine.Append(" ");
            stringBuilderCommandLine.Append(stringVariableData);


            // GetTempFileName creates a uniquely named empty file. The command is written into it
            // and the writer is closed before Notepad opens it.
            string fileName = System.IO.Path.GetTempFileName();


            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.Write(stringBuilderCommandLine.ToString());
            }

            CallNotepad(fileName);

        }

        
        /// <summary>
        /// Runs notepad.exe from the Windows system folder with the file path as its only argument.
        /// </summary>
        private void CallNotepad( string stringFileName_in )
        {
            string notepadLocation = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\notepad.exe";

            System.Diagnostics.Process proc = new System.Diagnostics.Process();

            try
            {
                proc.StartInfo.FileName = notepadLocation;
                proc.StartInfo.Arguments = stringFileName_in;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Native error codes 2 and 5 are the Win32 file-not-found and access-denied
                // errors, and each shows a message. Any other Win32Exception code is caught and
                // dropped without a message. Other exception types are not caught here.
                if (2 == ex.NativeErrorCode)
                {
                    MessageBox.Show(ex.Message + ex.InnerException);
                }
                else if (5 == ex.NativeErrorCode)
                {
                    MessageBox.Show(ex.Message + ". You do not have permission to run this program.");
                }
            }
            finally
            {
                // This releases the Process object only. A Notepad instance that started keeps
                // running.
                proc.Dispose();
            }
        }




		/// <summary>
		/// This and the thirteen handlers below all do the same thing, one per stored field. Any
		/// change marks the form as having unsaved edits and withholds the test trap until Apply
		/// succeeds. They also fire on changes made in code, such as in Initialize, Clear and the
		/// "localhost" write-back.
		/// </summary>
		private void checkBoxEnableSecRMMSNMP_CheckedChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;
		}

		private void comboBoxSNMPVersion_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void textBoxTrapDestination_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void comboBoxTypeOfNotification_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void textBoxSNMPWriteCommunityName_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void textBoxSNMPv3ContextName_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void comboBoxSNMPv3AuthenticationProtocol_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;
			
		}

		private void textBoxSNMPv3AuthenticationProtocolPassPhrase_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void comboBoxSNMPv3PrivacyProtocol_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void textBoxSNMPv3PrivacyProtocolPassPhrase_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void comboBoxSNMPv3SecurityLevel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void textBoxSNMPv3SecurityName_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void textBoxSNMPv3SecurityEngineId_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;

		}

		private void textBoxSNMPv3ContextEngineId_TextChanged(object sender, System.EventArgs e)
		{
			buttonApply.Enabled  = true;
			buttonSendTestTrap.Enabled = false;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is only disposed when disposing is true and it has been
			// assigned. The base Form handles its child controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}		

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the controls and wires each value control's change event to its handler above.
		/// The combo boxes use DropDownList and each list starts with an empty item, so the user
		/// can blank a field only by picking that item. buttonOK carries DialogResult.OK, which
		/// buttonOK_Click resets when a save fails.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormForSecRMMSNMP));
			this.checkBoxEnableSecRMMSNMP = new System.Windows.Forms.CheckBox();
			this.comboBoxSNMPVersion = new System.Windows.Forms.ComboBox();
			this.labelSNMPVersion = new System.Windows.Forms.Label();
			this.labelSNMPWriteCommunityName = new System.Windows.Forms.Label();
			this.textBoxSNMPWriteCommunityName = new System.Windows.Forms.TextBox();
			this.labelTrapDestination = new System.Windows.Forms.Label();
			this.textBoxTrapDestination = new System.Windows.Forms.TextBox();
			this.labelTypeOfNotification = new System.Windows.Forms.Label();
			this.comboBoxTypeOfNotification = new System.Windows.Forms.ComboBox();
			this.groupBoxSNMPv3 = new System.Windows.Forms.GroupBox();
			this.textBoxSNMPv3ContextEngineId = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxSNMPv3SecurityEngineId = new System.Windows.Forms.TextBox();
			this.textBoxSNMPv3SecurityUserName = new System.Windows.Forms.TextBox();
			this.comboBoxSNMPv3SecurityLevel = new System.Windows.Forms.ComboBox();
			this.textBoxSNMPv3PrivacyProtocolPassPhrase = new System.Windows.Forms.TextBox();
			this.comboBoxSNMPv3PrivacyProtocol = new System.Windows.Forms.ComboBox();
			this.textBoxSNMPv3AuthenticationProtocolPassPhrase = new System.Windows.Forms.TextBox();
			this.comboBoxSNMPv3AuthenticationProtocol = new System.Windows.Forms.ComboBox();
			this.textBoxSNMPv3ContextName = new System.Windows.Forms.TextBox();
			this.labelSecurityEngineId = new System.Windows.Forms.Label();
			this.labelSecurityName = new System.Windows.Forms.Label();
			this.labelSecurityLevel = new System.Windows.Forms.Label();
			this.labelPrivacyProtocolPassPhrase = new System.Windows.Forms.Label();
			this.labelPrivacyProtocol = new System.Windows.Forms.Label();
			this.labelAuthenticationProtocolPassPhrase = new System.Windows.Forms.Label();
			this.labelAuthenticationProtocol = new System.Windows.Forms.Label();
			this.labelSNMPv3ContextName = new System.Windows.Forms.Label();
			this.groupBoxSNMPv1v2c = new System.Windows.Forms.GroupBox();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonSendTestTrap = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
            this.buttonShowCommand = new System.Windows.Forms.Button();
			this.groupBoxSNMPv3.SuspendLayout();
			this.groupBoxSNMPv1v2c.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBoxEnableSecRMMSNMP
			// 
			this.checkBoxEnableSecRMMSNMP.AutoSize = true;
			this.checkBoxEnableSecRMMSNMP.Location = new System.Drawing.Point(251, 12);
			this.checkBoxEnableSecRMMSNMP.Name = "checkBoxEnableSecRMMSNMP";
			this.checkBoxEnableSecRMMSNMP.Size = new System.Drawing.Size(59, 17);
			this.checkBoxEnableSecRMMSNMP.TabIndex = 0;
			this.checkBoxEnableSecRMMSNMP.Text = "Enable";
			this.checkBoxEnableSecRMMSNMP.UseVisualStyleBackColor = true;
			this.checkBoxEnableSecRMMSNMP.CheckedChanged += new System.EventHandler(this.checkBoxEnableSecRMMSNMP_CheckedChanged);
			// 
			// comboBoxSNMPVersion
			// 
			this.comboBoxSNMPVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSNMPVersion.FormattingEnabled = true;
			this.comboBoxSNMPVersion.Items.AddRange(new object[] {
            "",
            "1",
            "2c",
            "3"});
			this.comboBoxSNMPVersion.Location = new System.Drawing.Point(249, 35);
			this.comboBoxSNMPVersion.Name = "comboBoxSNMPVersion";
			this.comboBoxSNMPVersion.Size = new System.Drawing.Size(48, 21);
			this.comboBoxSNMPVersion.TabIndex = 1;
			this.comboBoxSNMPVersion.SelectedIndexChanged += new System.EventHandler(this.comboBoxSNMPVersion_SelectedIndexChanged);
			// 
			// labelSNMPVersion
			// 
			this.labelSNMPVersion.AutoSize = true;
			this.labelSNMPVersion.Location = new System.Drawing.Point(19, 41);
			this.labelSNMPVersion.Name = "labelSNMPVersion";
			this.labelSNMPVersion.Size = new System.Drawing.Size(97, 13);
			this.labelSNMPVersion.TabIndex = 2;
			this.labelSNMPVersion.Text = "SNMP Version: [-v]";
			// 
			// labelSNMPWriteCommunityName
			// 
			this.labelSNMPWriteCommunityName.AutoSize = true;
			this.labelSNMPWriteCommunityName.Location = new System.Drawing.Point(17, 24);
			this.labelSNMPWriteCommunityName.Name = "labelSNMPWriteCommunityName";
			this.labelSNMPWriteCommunityName.Size = new System.Drawing.Size(138, 13);
			this.labelSNMPWriteCommunityName.TabIndex = 3;
			this.labelSNMPWriteCommunityName.Text = "Write Community Name: [-c]";
			// 
			// textBoxSNMPWriteCommunityName
			// 
			this.textBoxSNMPWriteCommunityName.Location = new System.Drawing.Point(230, 19);
			this.textBoxSNMPWriteCommunityName.Name = "textBoxSNMPWriteCommunityName";
			this.textBoxSNMPWriteCommunityName.Size = new System.Drawing.Size(128, 20);
			this.textBoxSNMPWriteCommunityName.TabIndex = 4;
			this.textBoxSNMPWriteCommunityName.TextChanged += new System.EventHandler(this.textBoxSNMPWriteCommunityName_TextChanged);
			// 
			// labelTrapDestination
			// 
			this.labelTrapDestination.AutoSize = true;
			this.labelTrapDestination.Location = new System.Drawing.Point(19, 65);
			this.labelTrapDestination.Name = "labelTrapDestination";
			this.labelTrapDestination.Size = new System.Drawing.Size(141, 13);
			this.labelTrapDestination.TabIndex = 5;
			this.labelTrapDestination.Text = "Send secRMM Traps to: [-d]";
			// 
			// textBoxTrapDestination
			// 
			this.textBoxTrapDestination.Location = new System.Drawing.Point(249, 62);
			this.textBoxTrapDestination.Name = "textBoxTrapDestination";
			this.textBoxTrapDestination.Size = new System.Drawing.Size(128, 20);
			this.textBoxTrapDestination.TabIndex = 6;
			this.textBoxTrapDestination.TextChanged += new System.EventHandler(this.textBoxTrapDestination_TextChanged);
			// 
			// labelTypeOfNotification
			// 
			this.labelTypeOfNotification.AutoSize = true;
			this.labelTypeOfNotification.Location = new System.Drawing.Point(20, 91);
			this.labelTypeOfNotification.Name = "labelTypeOfNotification";
			this.labelTypeOfNotification.Size = new System.Drawing.Size(121, 13);
			this.labelTypeOfNotification.TabIndex = 13;
			this.labelTypeOfNotification.Text = "Type of notification: [-Ci]";
			// 
			// comboBoxTypeOfNotification
			// 
			this.comboBoxTypeOfNotification.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTypeOfNotification.FormattingEnabled = true;
			this.comboBoxTypeOfNotification.Items.AddRange(new object[] {
            "",
            "Trap",
            "Inform"});
			this.comboBoxTypeOfNotification.Location = new System.Drawing.Point(252, 91);
			this.comboBoxTypeOfNotification.Name = "comboBoxTypeOfNotification";
			this.comboBoxTypeOfNotification.Size = new System.Drawing.Size(121, 21);
			this.comboBoxTypeOfNotification.TabIndex = 14;
			this.comboBoxTypeOfNotification.SelectedIndexChanged += new System.EventHandler(this.comboBoxTypeOfNotification_SelectedIndexChanged);
			// 
			// groupBoxSNMPv3
			// 
			this.groupBoxSNMPv3.Controls.Add(this.textBoxSNMPv3ContextEngineId);
			this.groupBoxSNMPv3.Controls.Add(this.label1);
			this.groupBoxSNMPv3.Controls.Add(this.textBoxSNMPv3SecurityEngineId);
			this.groupBoxSNMPv3.Controls.Add(this.textBoxSNMPv3SecurityUserName);
			this.groupBoxSNMPv3.Controls.Add(this.comboBoxSNMPv3SecurityLevel);
			this.groupBoxSNMPv3.Controls.Add(this.textBoxSNMPv3PrivacyProtocolPassPhrase);
			this.groupBoxSNMPv3.Controls.Add(this.comboBoxSNMPv3PrivacyProtocol);
			this.groupBoxSNMPv3.Controls.Add(this.textBoxSNMPv3AuthenticationProtocolPassPhrase);
			this.groupBoxSNMPv3.Controls.Add(this.comboBoxSNMPv3AuthenticationProtocol);
			this.groupBoxSNMPv3.Controls.Add(this.textBoxSNMPv3ContextName);
			this.groupBoxSNMPv3.Controls.Add(this.labelSecurityEngineId);
			this.groupBoxSNMPv3.Controls.Add(this.labelSecurityName);
			this.groupBoxSNMPv3.Controls.Add(this.labelSecurityLevel);
			this.groupBoxSNMPv3.Controls.Add(this.labelPrivacyProtocolPassPhrase);
			this.groupBoxSNMPv3.Controls.Add(this.labelPrivacyProtocol);
			this.groupBoxSNMPv3.Controls.Add(this.labelAuthenticationProtocolPassPhrase);
			this.groupBoxSNMPv3.Controls.Add(this.labelAuthenticationProtocol);
			this.groupBoxSNMPv3.Controls.Add(this.labelSNMPv3ContextName);
			this.groupBoxSNMPv3.Location = new System.Drawing.Point(19, 173);
			this.groupBoxSNMPv3.Name = "groupBoxSNMPv3";
			this.groupBoxSNMPv3.Size = new System.Drawing.Size(397, 260);
			this.groupBoxSNMPv3.TabIndex = 7;
			this.groupBoxSNMPv3.TabStop = false;
			this.groupBoxSNMPv3.Text = "SNMP v3";
			// 
			// textBoxSNMPv3ContextEngineId
			// 
			this.textBoxSNMPv3ContextEngineId.Location = new System.Drawing.Point(231, 233);
			this.textBoxSNMPv3ContextEngineId.Name = "textBoxSNMPv3ContextEngineId";
			this.textBoxSNMPv3ContextEngineId.Size = new System.Drawing.Size(128, 20);
			this.textBoxSNMPv3ContextEngineId.TabIndex = 17;
			this.textBoxSNMPv3ContextEngineId.TextChanged += new System.EventHandler(this.textBoxSNMPv3ContextEngineId_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(21, 236);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(113, 13);
			this.label1.TabIndex = 16;
			this.label1.Text = "Context Engine Id: [-E]";
			// 
			// textBoxSNMPv3SecurityEngineId
			// 
			this.textBoxSNMPv3SecurityEngineId.Location = new System.Drawing.Point(230, 205);
			this.textBoxSNMPv3SecurityEngineId.Name = "textBoxSNMPv3SecurityEngineId";
			this.textBoxSNMPv3SecurityEngineId.Size = new System.Drawing.Size(128, 20);
			this.textBoxSNMPv3SecurityEngineId.TabIndex = 15;
			this.textBoxSNMPv3SecurityEngineId.TextChanged += new System.EventHandler(this.textBoxSNMPv3SecurityEngineId_TextChanged);
			// 
			// textBoxSNMPv3SecurityUserName
			// 
			this.textBoxSNMPv3SecurityUserName.Location = new System.Drawing.Point(230, 178);
			this.textBoxSNMPv3SecurityUserName.Name = "textBoxSNMPv3SecurityUserName";
			this.textBoxSNMPv3SecurityUserName.Size = new System.Drawing.Size(128, 20);
			this.textBoxSNMPv3SecurityUserName.TabIndex = 14;
			this.textBoxSNMPv3SecurityUserName.TextChanged += new System.EventHandler(this.textBoxSNMPv3SecurityName_TextChanged);
			// 
			// comboBoxSNMPv3SecurityLevel
			// 
			this.comboBoxSNMPv3SecurityLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSNMPv3SecurityLevel.FormattingEnabled = true;
			this.comboBoxSNMPv3SecurityLevel.Items.AddRange(new object[] {
            "",
            "noAuthNoPriv",
            "authNoPriv",
            "authPriv"});
			this.comboBoxSNMPv3SecurityLevel.Location = new System.Drawing.Point(230, 150);
			this.comboBoxSNMPv3SecurityLevel.Name = "comboBoxSNMPv3SecurityLevel";
			this.comboBoxSNMPv3SecurityLevel.Size = new System.Drawing.Size(128, 21);
			this.comboBoxSNMPv3SecurityLevel.TabIndex = 13;
			this.comboBoxSNMPv3SecurityLevel.SelectedIndexChanged += new System.EventHandler(this.comboBoxSNMPv3SecurityLevel_SelectedIndexChanged);
			// 
			// textBoxSNMPv3PrivacyProtocolPassPhrase
			// 
			this.textBoxSNMPv3PrivacyProtocolPassPhrase.Location = new System.Drawing.Point(230, 123);
			this.textBoxSNMPv3PrivacyProtocolPassPhrase.Name = "textBoxSNMPv3PrivacyProtocolPassPhrase";
			this.textBoxSNMPv3PrivacyProtocolPassPhrase.Size = new System.Drawing.Size(128, 20);
			this.textBoxSNMPv3PrivacyProtocolPassPhrase.TabIndex = 12;
			this.textBoxSNMPv3PrivacyProtocolPassPhrase.TextChanged += new System.EventHandler(this.textBoxSNMPv3PrivacyProtocolPassPhrase_TextChanged);
			// 
			// comboBoxSNMPv3PrivacyProtocol
			// 
			this.comboBoxSNMPv3PrivacyProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSNMPv3PrivacyProtocol.FormattingEnabled = true;
			this.comboBoxSNMPv3PrivacyProtocol.Items.AddRange(new object[] {
            "",
            "AES",
            "DES"});
			this.comboBoxSNMPv3PrivacyProtocol.Location = new System.Drawing.Point(230, 95);
			this.comboBoxSNMPv3PrivacyProtocol.Name = "comboBoxSNMPv3PrivacyProtocol";
			this.comboBoxSNMPv3PrivacyProtocol.Size = new System.Drawing.Size(128, 21);
			this.comboBoxSNMPv3PrivacyProtocol.TabIndex = 11;
			this.comboBoxSNMPv3PrivacyProtocol.SelectedIndexChanged += new System.EventHandler(this.comboBoxSNMPv3PrivacyProtocol_SelectedIndexChanged);
			// 
			// textBoxSNMPv3AuthenticationProtocolPassPhrase
			// 
			this.textBoxSNMPv3AuthenticationProtocolPassPhrase.Location = new System.Drawing.Point(230, 68);
			this.textBoxSNMPv3AuthenticationProtocolPassPhrase.Name = "textBoxSNMPv3AuthenticationProtocolPassPhrase";
			this.textBoxSNMPv3AuthenticationProtocolPassPhrase.Size = new System.Drawing.Size(128, 20);
			this.textBoxSNMPv3AuthenticationProtocolPassPhrase.TabIndex = 10;
			this.textBoxSNMPv3AuthenticationProtocolPassPhrase.TextChanged += new System.EventHandler(this.textBoxSNMPv3AuthenticationProtocolPassPhrase_TextChanged);
			// 
			// comboBoxSNMPv3AuthenticationProtocol
			// 
			this.comboBoxSNMPv3AuthenticationProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSNMPv3AuthenticationProtocol.FormattingEnabled = true;
			this.comboBoxSNMPv3AuthenticationProtocol.Items.AddRange(new object[] {
            "",
            "MD5",
            "SHA"});
			this.comboBoxSNMPv3AuthenticationProtocol.Location = new System.Drawing.Point(230, 40);
			this.comboBoxSNMPv3AuthenticationProtocol.Name = "comboBoxSNMPv3AuthenticationProtocol";
			this.comboBoxSNMPv3AuthenticationProtocol.Size = new System.Drawing.Size(128, 21);
			this.comboBoxSNMPv3AuthenticationProtocol.TabIndex = 9;
			this.comboBoxSNMPv3AuthenticationProtocol.SelectedIndexChanged += new System.EventHandler(this.comboBoxSNMPv3AuthenticationProtocol_SelectedIndexChanged);
			// 
			// textBoxSNMPv3ContextName
			// 
			this.textBoxSNMPv3ContextName.Location = new System.Drawing.Point(230, 13);
			this.textBoxSNMPv3ContextName.Name = "textBoxSNMPv3ContextName";
			this.textBoxSNMPv3ContextName.Size = new System.Drawing.Size(128, 20);
			this.textBoxSNMPv3ContextName.TabIndex = 8;
			this.textBoxSNMPv3ContextName.TextChanged += new System.EventHandler(this.textBoxSNMPv3ContextName_TextChanged);
			// 
			// labelSecurityEngineId
			// 
			this.labelSecurityEngineId.AutoSize = true;
			this.labelSecurityEngineId.Location = new System.Drawing.Point(20, 208);
			this.labelSecurityEngineId.Name = "labelSecurityEngineId";
			this.labelSecurityEngineId.Size = new System.Drawing.Size(114, 13);
			this.labelSecurityEngineId.TabIndex = 7;
			this.labelSecurityEngineId.Text = "Security Engine Id: [-e]";
			// 
			// labelSecurityName
			// 
			this.labelSecurityName.AutoSize = true;
			this.labelSecurityName.Location = new System.Drawing.Point(20, 181);
			this.labelSecurityName.Name = "labelSecurityName";
			this.labelSecurityName.Size = new System.Drawing.Size(122, 13);
			this.labelSecurityName.TabIndex = 6;
			this.labelSecurityName.Text = "Security User Name: [-u]";
			// 
			// labelSecurityLevel
			// 
			this.labelSecurityLevel.AutoSize = true;
			this.labelSecurityLevel.Location = new System.Drawing.Point(20, 153);
			this.labelSecurityLevel.Name = "labelSecurityLevel";
			this.labelSecurityLevel.Size = new System.Drawing.Size(91, 13);
			this.labelSecurityLevel.TabIndex = 5;
			this.labelSecurityLevel.Text = "Security Level: [-l]";
			// 
			// labelPrivacyProtocolPassPhrase
			// 
			this.labelPrivacyProtocolPassPhrase.AutoSize = true;
			this.labelPrivacyProtocolPassPhrase.Location = new System.Drawing.Point(20, 127);
			this.labelPrivacyProtocolPassPhrase.Name = "labelPrivacyProtocolPassPhrase";
			this.labelPrivacyProtocolPassPhrase.Size = new System.Drawing.Size(168, 13);
			this.labelPrivacyProtocolPassPhrase.TabIndex = 4;
			this.labelPrivacyProtocolPassPhrase.Text = "Privacy Protocol Pass Phrase: [-X]";
			// 
			// labelPrivacyProtocol
			// 
			this.labelPrivacyProtocol.AutoSize = true;
			this.labelPrivacyProtocol.Location = new System.Drawing.Point(20, 100);
			this.labelPrivacyProtocol.Name = "labelPrivacyProtocol";
			this.labelPrivacyProtocol.Size = new System.Drawing.Size(104, 13);
			this.labelPrivacyProtocol.TabIndex = 3;
			this.labelPrivacyProtocol.Text = "Privacy Protocol: [-x]";
			// 
			// labelAuthenticationProtocolPassPhrase
			// 
			this.labelAuthenticationProtocolPassPhrase.AutoSize = true;
			this.labelAuthenticationProtocolPassPhrase.Location = new System.Drawing.Point(20, 74);
			this.labelAuthenticationProtocolPassPhrase.Name = "labelAuthenticationProtocolPassPhrase";
			this.labelAuthenticationProtocolPassPhrase.Size = new System.Drawing.Size(201, 13);
			this.labelAuthenticationProtocolPassPhrase.TabIndex = 2;
			this.labelAuthenticationProtocolPassPhrase.Text = "Authentication Protocol Pass Phrase: [-A]";
			// 
			// labelAuthenticationProtocol
			// 
			this.labelAuthenticationProtocol.AutoSize = true;
			this.labelAuthenticationProtocol.Location = new System.Drawing.Point(20, 47);
			this.labelAuthenticationProtocol.Name = "labelAuthenticationProtocol";
			this.labelAuthenticationProtocol.Size = new System.Drawing.Size(138, 13);
			this.labelAuthenticationProtocol.TabIndex = 1;
			this.labelAuthenticationProtocol.Text = "Authentication Protocol: [-a]";
			// 
			// labelSNMPv3ContextName
			// 
			this.labelSNMPv3ContextName.AutoSize = true;
			this.labelSNMPv3ContextName.Location = new System.Drawing.Point(20, 20);
			this.labelSNMPv3ContextName.Name = "labelSNMPv3ContextName";
			this.labelSNMPv3ContextName.Size = new System.Drawing.Size(95, 13);
			this.labelSNMPv3ContextName.TabIndex = 0;
			this.labelSNMPv3ContextName.Text = "Context Name: [-n]";
			// 
			// groupBoxSNMPv1v2c
			// 
			this.groupBoxSNMPv1v2c.Controls.Add(this.textBoxSNMPWriteCommunityName);
			this.groupBoxSNMPv1v2c.Controls.Add(this.labelSNMPWriteCommunityName);
			this.groupBoxSNMPv1v2c.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.groupBoxSNMPv1v2c.Location = new System.Drawing.Point(22, 117);
			this.groupBoxSNMPv1v2c.Name = "groupBoxSNMPv1v2c";
			this.groupBoxSNMPv1v2c.Size = new System.Drawing.Size(394, 50);
			this.groupBoxSNMPv1v2c.TabIndex = 8;
			this.groupBoxSNMPv1v2c.TabStop = false;
			this.groupBoxSNMPv1v2c.Text = "SNMP v1 and 2c";
			// 
			// buttonClear
			// 
			this.buttonClear.Location = new System.Drawing.Point(120, 439);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(75, 23);
			this.buttonClear.TabIndex = 10;
			this.buttonClear.Text = "Clear";
			this.buttonClear.UseVisualStyleBackColor = true;
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(220, 468);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 11;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(139, 468);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 9;
			this.buttonOK.Text = "&OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonSendTestTrap
			// 
			this.buttonSendTestTrap.Location = new System.Drawing.Point(200, 439);
			this.buttonSendTestTrap.Name = "buttonSendTestTrap";
			this.buttonSendTestTrap.Size = new System.Drawing.Size(94, 23);
			this.buttonSendTestTrap.TabIndex = 12;
			this.buttonSendTestTrap.Text = "Send test trap";
			this.buttonSendTestTrap.UseVisualStyleBackColor = true;
			this.buttonSendTestTrap.Click += new System.EventHandler(this.buttonSendTestTrap_Click);
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(40, 439);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(75, 23);
			this.buttonApply.TabIndex = 15;
			this.buttonApply.Text = "&Apply";
			this.buttonApply.UseVisualStyleBackColor = true;
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonShowCommand
			// 
			this.buttonShowCommand.Location = new System.Drawing.Point(299, 439);
			this.buttonShowCommand.Name = "buttonShowCommand";
			this.buttonShowCommand.Size = new System.Drawing.Size(95, 23);
			this.buttonShowCommand.TabIndex = 16;
			this.buttonShowCommand.Text = "Show command";
			this.buttonShowCommand.UseVisualStyleBackColor = true;
			this.buttonShowCommand.Click += new System.EventHandler(this.buttonShowCommand_Click);
			// 
			// FormForSecRMMSNMP
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(435, 499);
			this.Controls.Add(this.buttonShowCommand);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.comboBoxTypeOfNotification);
			this.Controls.Add(this.labelTypeOfNotification);
			this.Controls.Add(this.buttonSendTestTrap);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBoxSNMPv1v2c);
			this.Controls.Add(this.groupBoxSNMPv3);
			this.Controls.Add(this.textBoxTrapDestination);
			this.Controls.Add(this.labelTrapDestination);
			this.Controls.Add(this.labelSNMPVersion);
			this.Controls.Add(this.comboBoxSNMPVersion);
			this.Controls.Add(this.checkBoxEnableSecRMMSNMP);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormForSecRMMSNMP";
			this.Text = "secRMM SNMP";
			this.groupBoxSNMPv3.ResumeLayout(false);
			this.groupBoxSNMPv3.PerformLayout();
			this.groupBoxSNMPv1v2c.ResumeLayout(false);
			this.groupBoxSNMPv1v2c.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
