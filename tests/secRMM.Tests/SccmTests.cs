/*
 * Runs the workbook's SCCM reads through a started Host, with two environment variables pointing
 * the program at files made for each test. SECRMM_WMI_PROPERTIES names a copied property file, and
 * CONFIGMGR_DATA names a data file of credentials and status-message lines. The constructor writes
 * both and clicks checkBoxSCCM before any test, and Dispose clears the variables and deletes the
 * files. Each test stores a connection setting through WMI with SetConnection. It then calls
 * Click, whose background thread fills the date filter and closes message boxes while the click
 * runs on the test thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CryptographyDll;
using ExcelHost;
using Xunit;

namespace secRMM.Tests
{
    // The SCCM status-message jobs, through the host example's ribbon clicks. The setting SCCMConnection goes into a
    // fresh copy of the WMI stand-in's property file, the status messages into the configuration-manager stand-in's
    // data file; dialogs and message boxes are answered from another thread.
    public class SccmTests : IDisposable
    {
        /// <summary>
        /// Created empty by GetTempFileName and overwritten in the constructor.
        /// </summary>
        private readonly string m_stringPropertyFile = Path.GetTempFileName();
        private readonly string m_stringDataFile = Path.GetTempFileName();
        private readonly Host m_Host;

        public SccmTests()
        {
            // Copied from the build folder, so each test changes only its own copy of the
            // properties.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secRMMWMIProvider.properties"), m_stringPropertyFile, true);
            Environment.SetEnvironmentVariable("SECRMM_WMI_PROPERTIES", m_stringPropertyFile);
            // A user line and a password line, then status messages with pipe-separated fields:
            // id, event id, source, time, computer, then message parts. The third record's source
            // is "Other", and the tests expect no row from it.
            File.WriteAllLines(m_stringDataFile, new[] {
                "user=CONTOSO\\sccm", "password=Pa55 word",
                "11|400|secRMM|2026-03-04 05:06:07|PC1|Device online. |" + TestSupport.Device + "| Status: ok| User: CONTOSO\\bob, SID: S-1-5-21-7",
                "12|403|secRMM|2026-03-05 05:06:07|PC2|Device offline. |" + TestSupport.Device + "| Status: ok| User: CONTOSO\\eve, SID: S-1-5-21-8",
                "13|400|Other|2026-03-05 05:06:07|PC3|Device online. |" + TestSupport.Device });
            Environment.SetEnvironmentVariable("CONFIGMGR_DATA", m_stringDataFile);
            m_Host = Host.Start(new string[0]);
            // Turned on before any test, so the read buttons go to SCCM.
            m_Host.Execute("click checkBoxSCCM");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SECRMM_WMI_PROPERTIES", null);
            Environment.SetEnvironmentVariable("CONFIGMGR_DATA", null);
            File.Delete(m_stringPropertyFile);
            File.Delete(m_stringDataFile);
        }

        // The agent setting, through the WMI provider's SetProperty: site server, user and the password encrypted by the
        // agent's library, one a line.
        private static void SetConnection(string stringServer, string stringPassword)
        {
            // The secRMMWMIProvider class in the root\CIMV2\secRMM namespace on the local machine.
            ManagementClass managementClass = new ManagementClass(new ManagementScope("\\\\.\\root\\CIMV2\\secRMM", new ConnectionOptions()), new ManagementPath("secRMMWMIProvider"), new ObjectGetOptions());
            ManagementBaseObject managementBaseObjectinputParams = managementClass.GetMethodParameters("SetProperty");
            managementBaseObjectinputParams["strPropertyName"] = "SCCMConnection";
            // Site server, user and encrypted password, one a line; a null server stores an empty
            // value.
            managementBaseObjectinputParams["strPropertyValue"] = stringServer == null ? "" : stringServer + "\nCONTOSO\\sccm\n" + new CryptographyDllWrapper().Encrypt(stringPassword);
            managementClass.InvokeMethod("SetProperty", managementBaseObjectinputParams, null);
        }

        // Clicks while another thread plays the user: fills the filter form with the range and closes any message box,
        // whose text is returned.
        private string Click(string stringControl, DateTime DateTimeFrom = default(DateTime), DateTime DateTimeTo = default(DateTime))
        {
            string stringMessageBox = null;
            // Set once the click returns, which ends the polling loop.
            bool boolDone = false;
            Thread thread = new Thread(() =>
            {
                while (!boolDone)
                {
                    // ToArray takes a snapshot, so forms opening or closing don't disturb the
                    // loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(x => x.Visible).ToArray())
                    {
                        if (form.GetType().Name == "secRMMGetExistingDataFilteredForm")
                        {
                            // Dates are set and OK pressed on the form's own thread.
                            form.Invoke((Action)(() =>
                            {
                                ((DateTimePicker)form.Controls.Find("dateTimePickerFrom", true)[0]).Value = DateTimeFrom;
                                ((DateTimePicker)form.Controls.Find("dateTimePickerTo", true)[0]).Value = DateTimeTo;
                                ((Button)form.Controls.Find("buttonOK", true)[0]).PerformClick();
                            }));
                        }
                        else if (form.GetType().Name == "MessageBoxForm")
                        {
                            // The text is read from the form's private msgbox_text field before
                            // closing; a later box overwrites an earlier one's text.
                            stringMessageBox = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                            form.Invoke((Action)form.Close);
                        }
                    }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            thread.Start();
            // Blocks until the click's work and its dialogs end.
            m_Host.Execute("click " + stringControl);
            boolDone = true;
            // Waits up to 5 s for the polling thread; as a background thread it won't keep the
            // process alive.
            thread.Join(5000);
            // Null means no message box was seen.
            return stringMessageBox;
        }

        [Fact]
        public void GetExistingDataMakesOneRowPerStatusMessage()
        {
            SetConnection("localhost", "Pa55 word");
            // Null: the read raised no message box.
            Assert.Null(Click("buttonGetExistingData"));
            string[] stringRows = TestSupport.Rows(m_Host);
            // Two rows: records 11 and 12; the record from source "Other" makes none.
            Assert.Equal(2, stringRows.Length);
            // 1234ABCD is the serial number in the device line.
            Assert.Contains(stringRows, x => x.Contains("ONLINE") && x.Contains("PC1") && x.Contains("CONTOSO\\bob") && x.Contains("1234ABCD"));
            Assert.Contains(stringRows, x => x.Contains("OFFLINE") && x.Contains("PC2") && x.Contains("CONTOSO\\eve"));
        }

        [Fact]
        public void GetExistingDataFilteredKeepsOnlyMessagesInRange()
        {
            // The host name instead of localhost, also expected to connect.
            SetConnection(Dns.GetHostName(), "Pa55 word");
            // A user whose dates are day first.
            TestSupport.InCulture("en-GB", () => Assert.Null(Click("buttonGetExistingDataFiltered", new DateTime(2026, 3, 5, 0, 0, 0, DateTimeKind.Utc).ToLocalTime(), new DateTime(2026, 3, 6, 0, 0, 0, DateTimeKind.Utc).ToLocalTime())));
            string[] stringRows = TestSupport.Rows(m_Host);
            Assert.Single(stringRows);
            Assert.Contains("OFFLINE", stringRows[0]);
            Assert.Contains("PC2", stringRows[0]);
        }

        [Fact]
        public void WrongOrMissingConnectionEndsInTheMessageBox()
        {
            SetConnection(null, null);
            // With no connection setting the read ends without a message box.
            Assert.Null(Click("buttonGetExistingData"));
            SetConnection("", "Pa55 word");
            Assert.Null(Click("buttonGetExistingData"));
            SetConnection("sccm.invalid", "Pa55 word");
            // An unreachable server gives this exact text.
            Assert.Equal("Failed to Connect SCCM. Error: The SMS Provider on sccm.invalid cannot be reached.", Click("buttonGetExistingData"));
            SetConnection("localhost", "wrong");
            // The right server with a wrong password gives an authentication error.
            Assert.StartsWith("Failed to authenticate to SCCM. Error:", Click("buttonGetExistingData"));
            // None of the failed reads added rows.
            Assert.Empty(TestSupport.Rows(m_Host));
        }
    }
}
