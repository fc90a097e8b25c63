using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExcelHost;
using LogAnalyticsStandIn;
using Xunit;
using static secRMM.Tests.TestSupport;

namespace secRMM.Tests
{
    // The Azure Log jobs, through the host example's ribbon clicks. The Log Analytics stand-in serves its sample
    // rows (2024-03-04 08:59 .. 2024-03-13 16:45 UTC) on the loopback address the workbook's setting names.
    public class AzureTests
    {
        private static readonly string s_stringDataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secRMM_CL.tsv");
        private static readonly int s_intPort = new Uri(ConfigurationManager.AppSettings["AzureLogAnalyticsURI"]).Port;
        private static LogAnalyticsServer s_LogAnalyticsServer;
        private readonly Host m_Host;

        // One server for the process, on the address the workbook's setting names (this project's App.config).
        static AzureTests()
        {
            s_LogAnalyticsServer = new LogAnalyticsServer(s_intPort, s_stringDataFile);
            s_LogAnalyticsServer.Start();
        }

        public AzureTests()
        {
            m_Host = Host.Start(new string[0]);
        }

        // Runs the user's part on another thread while the click shows its dialogs.
        private void Click(string stringControl, Action actionUser)
        {
            Answering(() => m_Host.Execute("click " + stringControl), actionUser);
        }

        // Fills the query dialog and presses the button.
        private static void AnswerDialog(string stringSecret, DateTime DateTimeFrom, DateTime DateTimeTo, string stringButton, string stringTenant = "contoso-tenant")
        {
            Form form = WaitForm("secRMMGetDataFromAzureLog");
            form.Invoke((Action)(() =>
            {
                form.Controls["textBoxAzureTenantId"].Text = stringTenant;
                form.Controls["textBoxAzureLogAnalyticsWorkspaceId"].Text = "workspace-1";
                form.Controls["textBoxAzureEntraAppId"].Text = "app-1";
                form.Controls["textBoxAzureEntraAppSecret"].Text = stringSecret;
                ((DateTimePicker)form.Controls["dateTimePickerFrom"]).Value = DateTimeFrom;
                ((DateTimePicker)form.Controls["dateTimePickerTo"]).Value = DateTimeTo;
                ((Button)form.Controls[stringButton]).PerformClick();
            }));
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
            string[] astringRows = Rows(m_Host);
            Assert.Equal(3, astringRows.Length);
            Assert.Contains("WRITE COMPLETED", astringRows[0]);
            Assert.Contains("PC-SALES-07", astringRows[0]);
            // Values with commas stay in their columns.
            Assert.Contains("| E:\\Q1, Q2.xlsx | C:\\Users\\alice\\Documents\\Q1, Q2.xlsx | 48213 |", astringRows[0]);
            Assert.Contains("| EXCEL.EXE | 4120 | Write completed to E:\\Q1, Q2.xlsx |", astringRows[0]);
            Assert.Contains("USER AUTHORIZATION", astringRows[1]);
            Assert.Contains("OFFLINE", astringRows[2]);
        }

        // The claims of the Log Analytics token the sign-in cached (the sign-in stand-in's token is its claims in base64).
        private static string CachedTokenClaims()
        {
            Type type = Type.GetType("secRMMAzureAuthentication.AzureAuthentication, secRMMExcelWorkbook", true);
            string stringToken = (string)type.GetMethod("GetAccessToken").Invoke(null, new object[] { "https://api.loganalytics.io/" });
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(stringToken));
        }

        [Fact]
        public void GetExistingDataWhileConnectedReadsAgainThroughDialog()
        {
            Click("checkBoxAzureLog", () => AnswerDialog("secret-1", Utc(4, 0, 0), Utc(4, 23, 0), "buttonOK"));
            Assert.Equal(2, Rows(m_Host).Length);
            // Read again by a user whose culture has the Thai Buddhist calendar: the query's range and the rows'
            // times are still read as the service writes them.
            InCulture("th-TH", () => Click("buttonGetExistingData", () =>
            {
                AnswerDialog("secret-1", Utc(1, 0, 0), Utc(14, 0, 0), "buttonOK", "fabrikam-tenant");
                AnswerMessageBox(DialogResult.Yes);   // clear the worksheet first
            }));
            Assert.Contains("tid=fabrikam-tenant;", CachedTokenClaims());   // the second sign-in's own tenant and token
            string[] astringRows = Rows(m_Host);
            Assert.Equal(5, astringRows.Length);
            Assert.Contains("WRITE STARTED", astringRows[4]);
        }

        [Fact]
        public void CancelChangesNothingAndFailuresEndInMessageBox()
        {
            Click("checkBoxAzureLog", () => AnswerDialog("secret-1", Utc(1, 0, 0), Utc(9, 0, 0), "buttonCancel"));
            Assert.Empty(Rows(m_Host));
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), x => x.GetType().Name == "MessageBoxForm");

            string stringRefused = null, stringUnreachable = null, stringShort = null, stringShortFile = Path.GetTempFileName();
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

                // A table without its last column (_ResourceId): its rows can't be read, and none are shown.
                File.WriteAllLines(stringShortFile, File.ReadAllLines(s_stringDataFile).Select(x => x.Substring(0, x.LastIndexOf('\t'))));
                s_LogAnalyticsServer = new LogAnalyticsServer(s_intPort, stringShortFile);
                s_LogAnalyticsServer.Start();
                Click("buttonGetExistingData", () =>
                {
                    AnswerDialog("secret-1", Utc(1, 0, 0), Utc(14, 0, 0), "buttonOK");
                    stringShort = AnswerMessageBox(DialogResult.OK);
                });
            }
            finally
            {
                s_LogAnalyticsServer.Stop();
                s_LogAnalyticsServer = new LogAnalyticsServer(s_intPort, s_stringDataFile);
                s_LogAnalyticsServer.Start();
            }
            Assert.Contains("Canceling attempt to contact service", stringRefused);
            Assert.Contains("refused", stringUnreachable);
            Assert.Contains("outside the bounds", stringShort);
            Assert.Empty(Rows(m_Host));
        }
    }
}
