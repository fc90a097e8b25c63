using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExcelHost;
using LogAnalyticsStandIn;
using Xunit;

namespace secRMM.Tests
{
    // The Azure Log jobs, through the host example's ribbon clicks. The Log Analytics stand-in serves its sample
    // rows (2024-03-04 08:59 .. 2024-03-08 16:45 UTC) on a free loopback port; the workbook's setting points at it.
    public class AzureTests
    {
        private static readonly string s_stringDataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secRMM_CL.tsv");
        private static readonly int s_intPort = FreePort();
        private static LogAnalyticsServer s_LogAnalyticsServer;
        private readonly Host m_Host;
        private Exception m_Exception;

        // One server for the process: Mono reads appSettings once, so the address is written before the first read.
        static AzureTests()
        {
            SetAddress("http://127.0.0.1:" + s_intPort);
            s_LogAnalyticsServer = new LogAnalyticsServer(s_intPort, s_stringDataFile);
            s_LogAnalyticsServer.Start();
        }

        public AzureTests()
        {
            m_Host = Host.Start(new string[0]);
        }

        private static int FreePort()
        {
            TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int intPort = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return intPort;
        }

        // The workbook's appSettings key "AzureLogAnalyticsURI", in this process's config file.
        private static void SetAddress(string stringAddress)
        {
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            configuration.AppSettings.Settings.Remove("AzureLogAnalyticsURI");
            configuration.AppSettings.Settings.Add("AzureLogAnalyticsURI", stringAddress);
            configuration.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        // Runs the user's part on another thread while the click shows its dialogs.
        private void Click(string stringControl, Action actionUser)
        {
            Thread thread = new Thread(() => { try { actionUser(); } catch (Exception exception) { m_Exception = exception; } }) { IsBackground = true };
            thread.Start();
            m_Host.Execute("click " + stringControl);
            Assert.True(thread.Join(30000), "the user's part did not finish");
            Assert.Null(m_Exception);
        }

        private static Form WaitForm(string stringType)
        {
            for (int i = 0; i < 200; i++)
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == stringType && x.Visible);
                if (form != null) { Thread.Sleep(200); return form; }
                Thread.Sleep(100);
            }
            throw new TimeoutException(stringType + " did not open; open: " + string.Join(",", Application.OpenForms.Cast<Form>().Select(x => x.GetType().Name + "/" + x.Text + "/" + x.Visible)));
        }

        // Fills the query dialog and presses the button.
        private static void AnswerDialog(string stringSecret, DateTime DateTimeFrom, DateTime DateTimeTo, string stringButton)
        {
            Form form = WaitForm("secRMMGetDataFromAzureLog");
            form.Invoke((Action)(() =>
            {
                form.Controls["textBoxAzureTenantId"].Text = "contoso-tenant";
                form.Controls["textBoxAzureLogAnalyticsWorkspaceId"].Text = "workspace-1";
                form.Controls["textBoxAzureEntraAppId"].Text = "app-1";
                form.Controls["textBoxAzureEntraAppSecret"].Text = stringSecret;
                ((DateTimePicker)form.Controls["dateTimePickerFrom"]).Value = DateTimeFrom;
                ((DateTimePicker)form.Controls["dateTimePickerTo"]).Value = DateTimeTo;
                ((Button)form.Controls[stringButton]).PerformClick();
            }));
        }

        // Shows the message box's text and closes it with the given answer.
        private static string AnswerMessageBox(DialogResult dialogResult)
        {
            Thread.Sleep(1000);   // the user reads it
            Form form = WaitForm("MessageBoxForm");
            string stringText = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            form.Invoke((Action)(() => { form.DialogResult = dialogResult; form.Close(); }));
            return stringText;
        }

        // The visible data rows' texts, in sheet order (not the title and header rows).
        private string[] Rows()
        {
            return m_Host.Execute("show").Split('\n').Skip(2).Where(x => x.Contains(" | ")).ToArray();
        }

        private static DateTime Utc(int intDay, int intHour, int intMinute)
        {
            return new DateTime(2024, 3, intDay, intHour, intMinute, 0, DateTimeKind.Utc).ToLocalTime();
        }

        [Fact]
        public void AzureLogTickedReadsRowsInRange()
        {
            Click("checkBoxAzureLog", () => AnswerDialog("secret-1", Utc(4, 9, 0), Utc(6, 11, 30), "buttonOK"));
            Assert.Contains(": Connected to Azure Log", m_Host.Execute("show").Split('\n')[0]);
            string[] astringRows = Rows();
            Assert.Equal(3, astringRows.Length);
            Assert.Contains("WRITE COMPLETED", astringRows[0]);
            Assert.Contains("PC-SALES-07", astringRows[0]);
            Assert.Contains("USER AUTHORIZATION", astringRows[1]);
            Assert.Contains("OFFLINE", astringRows[2]);
        }

        [Fact]
        public void GetExistingDataWhileConnectedReadsAgainThroughDialog()
        {
            Click("checkBoxAzureLog", () => AnswerDialog("secret-1", Utc(4, 0, 0), Utc(4, 23, 0), "buttonOK"));
            Assert.Equal(2, Rows().Length);
            Click("buttonGetExistingData", () =>
            {
                AnswerDialog("secret-1", Utc(1, 0, 0), Utc(9, 0, 0), "buttonOK");
                AnswerMessageBox(DialogResult.Yes);   // clear the worksheet first
            });
            string[] astringRows = Rows();
            Assert.Equal(5, astringRows.Length);
            Assert.Contains("WRITE STARTED", astringRows[4]);
        }

        [Fact]
        public void CancelChangesNothingAndFailuresEndInMessageBox()
        {
            Click("checkBoxAzureLog", () => AnswerDialog("secret-1", Utc(1, 0, 0), Utc(9, 0, 0), "buttonCancel"));
            Assert.Empty(Rows());
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), x => x.GetType().Name == "MessageBoxForm");

            string stringRefused = null, stringUnreachable = null;
            Click("buttonGetExistingData", () =>
            {
                AnswerDialog("", Utc(1, 0, 0), Utc(9, 0, 0), "buttonOK");
                stringRefused = AnswerMessageBox(DialogResult.OK);
            });
            s_LogAnalyticsServer.Stop();
            try
            {
                Click("buttonGetExistingData", () =>
                {
                    AnswerDialog("secret-1", Utc(1, 0, 0), Utc(9, 0, 0), "buttonOK");
                    stringUnreachable = AnswerMessageBox(DialogResult.OK);
                });
            }
            finally
            {
                s_LogAnalyticsServer = new LogAnalyticsServer(s_intPort, s_stringDataFile);
                s_LogAnalyticsServer.Start();
            }
            Assert.Contains("Canceling attempt to contact service", stringRefused);
            Assert.Contains("refused", stringUnreachable);
            Assert.Empty(Rows());
        }
    }
}
