/*
 * Subscribes a secRMM Excel sheet to chart data from the DDE server RemovableMediaDdeServer
 * through the NDde client. Start builds an item name from a program id and chart name, connects,
 * asks the server where the chart user-control assembly lives, then starts an advise loop whose
 * updates go to OnAdvise. An AssemblyResolve handler, registered once per instance, loads that
 * assembly from the reported path when the runtime asks for it by name. When the server
 * disconnects, the sheet title changes and Excel is asked to quit.
 */
using System;
using System.IO;
using System.Reflection;

namespace secRMMExcelWorkbook
{
    partial class secRMMDdeClient
    {
        /// <summary>
        /// Replaced by each call to Start.
        /// </summary>
        NDde.Client.DdeClient m_DdeClient = null;

        string m_stringDdeItem = null;
        secRMMExcelSheet m_secRMMExcelSheet = null;

        private const string m_stringRemovableMediaDdeServerName = "RemovableMediaDdeServer";
        private const string m_stringDdeItemAssemblyLocation = "AssemblyLocation";
        private const string m_string_SecRMMRemovableMediaChartsUserControl_AssemblyName = "secRMMRemovableMediaChartsUserControl";

        public bool Start(String stringChartName_in, string stringChartProgramPid_in, secRMMExcelSheet secRMMExcelSheet_in)
        {
            bool l_boolReturnCode = false;

            // Removing before adding keeps the handler from being attached twice; the flag is per
            // instance, so another instance adds its own handler.
            if (!m_boolAssemblyResolveCalled)
            {
                m_boolAssemblyResolveCalled = true;
                AppDomain.CurrentDomain.AssemblyResolve -= ResolveEventHandler;
                AppDomain.CurrentDomain.AssemblyResolve += ResolveEventHandler;
            }

            // The program id and chart name are joined with no separator, so "1234" and "Drives"
            // give "1234Drives".
            m_stringDdeItem = stringChartProgramPid_in + stringChartName_in;
            m_secRMMExcelSheet = secRMMExcelSheet_in;

            m_DdeClient = new NDde.Client.DdeClient(m_stringRemovableMediaDdeServerName, m_stringDdeItem);
            m_DdeClient.Disconnected += OnDisconnected;
            m_secRMMExcelSheet.SetTitle("Connecting...");
            // Start has no try block, so any exception from the DDE calls propagates and true is
            // returned only when every step got through.
            m_DdeClient.Connect();

            // ResolveEventHandler reads this path with a 10000 ms request timeout; until it is
            // set, File.Exists gets null, returns false, and the error box is shown.
            m_stringAssemblyLocation = m_DdeClient.Request(m_stringDdeItemAssemblyLocation, 10000);
            // 240 minutes = 4 hours
            int l_intAdviseLoopTimeOut = 240 * 60 * 1000;
            m_DdeClient.StartAdvise(m_stringDdeItem, 1, true, l_intAdviseLoopTimeOut);
            // The Advise handler is attached only after the advise loop has been started.
            m_DdeClient.Advise += OnAdvise;
            // Replaces the "Connecting..." title with the sheet's DDE title.
            m_secRMMExcelSheet.SetTitle(m_secRMMExcelSheet.m_stringDdeTitle);
            l_boolReturnCode = true;

            return l_boolReturnCode;
        }

        bool m_boolAssemblyResolveCalled = false;
        string m_stringAssemblyLocation = null;

        /// <summary>
        /// Matches on the simple name only; for "secRMMRemovableMediaChartsUserControl,
        /// Version=..., Culture=neutral" the text before the first comma is compared. Other names
        /// return null, so the runtime carries on with its normal failure.
        /// </summary>
        public Assembly ResolveEventHandler(object sender, ResolveEventArgs ResolveEventArgs_in)
        {
            Assembly l_Assembly = null;

            // We have no way to get the version info
            String l_stringAssemblyName = ResolveEventArgs_in.Name.Split(new char[] { ',' })[0];

            if (!String.IsNullOrEmpty(l_stringAssemblyName) && l_stringAssemblyName == m_string_SecRMMRemovableMediaChartsUserControl_AssemblyName)
            {
                if (File.Exists(m_stringAssemblyLocation))
                {
                    try
                    {
                        // LoadFile loads from exactly the path the DDE server reported.
                        l_Assembly = Assembly.LoadFile(m_stringAssemblyLocation);
                    }
                    catch (Exception E)
                    {
                        // Load errors are shown in a message box, and null is returned so
                        // resolution fails.
                        System.Windows.MessageBox.Show(String.Format("5: {0}", E.Message));
                        l_Assembly = null;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(String.Format("Error: {0} does not exist.", m_stringAssemblyLocation),
                                                                    "secRMM Excel AddIn/secRMMDdeClient.ResolveEventHandler",
                                                                    System.Windows.MessageBoxButton.OK,
                                                                    System.Windows.MessageBoxImage.Hand);
                }
            }
            return l_Assembly;
        }
        void OnDisconnected(object sender, NDde.Client.DdeDisconnectedEventArgs args)
        {
            m_secRMMExcelSheet.SetTitle("Disconnected...");
            // A disconnect from the server ends the whole Excel session, not just this sheet's
            // subscription.
            ThisWorkbook.QuitExcel();
        }
    }

}
