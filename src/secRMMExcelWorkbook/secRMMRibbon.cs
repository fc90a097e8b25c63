/*
 * Turns clicks on the add-in's ribbon tab into named string events for the active worksheet's
 * handler. Each forwarded click goes through SendSecRMMRibbonEventToActiveSecRMMExcelSheet, which
 * raises secRMMRibbonEvent with the event name and the secRMMExcelSheet stored in the active
 * worksheet's Tag. If the active sheet has no such object, the click changes only the ribbon
 * controls themselves. The data-source check boxes behave like a radio group. Filter check boxes
 * skip the event: ProcessFilterRequest builds a list of event-type strings and hands it, with a
 * detail level, straight to the sheet's ApplyFilter.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    public partial class secRMMRibbon : RibbonBase
    {
        /// <summary>
        /// Relabels the tab and the first group whose Name is "groupExcelAddIn"; this must follow
        /// InitializeComponent because the groups are created there, and if no group has that name
        /// none is relabeled.
        /// </summary>
        public secRMMRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
            tabSecRMM.Label = "secRMM";
            for (int i = 0; i < tabSecRMM.Groups.Count; i++)
            {
                if (tabSecRMM.Groups[i].Name == "groupExcelAddIn")
                {
                    tabSecRMM.Groups[i].Label = "secRMM Excel AddIn";
                    break;
                }
            }
        }

        /// <summary>
        /// Releases the designer's components container before the base ribbon cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Standard get events

        /// <summary>
        /// Subscribers receive the event name string and the target sheet; the event is raised only
        /// from SendSecRMMRibbonEventToActiveSecRMMExcelSheet.
        /// </summary>
        public event secRMMRibbonEventHandlerDelegate secRMMRibbonEvent;

        /// <summary>
        /// Reaches the check boxes through Globals.Ribbons rather than this, then selects the
        /// built-in Add-ins tab when the ribbon loads.
        /// </summary>
        private void secRMMRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Label = "secRMM";
            Globals.Ribbons.secRMMRibbon.checkBoxMultipleComputers.Label = "secRMMCentral";
            this.RibbonUI.ActivateTabMso("TabAddIns");
        }

        /// <summary>
        /// The five data-source handlers share one pattern: checking a box clears the other four
        /// and sends a "_Checked" event, while unchecking sends nothing, so it is possible for no
        /// source to be checked.
        /// </summary>
        private void checkBoxThisComputerOnly_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxThisComputerOnly.Checked == true)
            {
                checkBoxMultipleComputers.Checked = false;
                checkBoxArchive.Checked = false;
                checkBoxSCCM.Checked = false;
                checkBoxAzureLog.Checked = false;
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxThisComputerOnly_Checked");
            }
        }

        private void checkBoxMultipleComputers_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxMultipleComputers.Checked == true)
            {
                checkBoxThisComputerOnly.Checked = false;
                checkBoxArchive.Checked = false;
                checkBoxSCCM.Checked = false;
                checkBoxAzureLog.Checked = false;
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxMultipleComputers_Checked");
            }
        }

        private void checkBoxArchive_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxArchive.Checked == true)
            {
                checkBoxThisComputerOnly.Checked = false;
                checkBoxMultipleComputers.Checked = false;
                checkBoxSCCM.Checked = false;
                checkBoxAzureLog.Checked = false;
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxArchive_Checked");
            }
        }

        /// <summary>
        /// The handler name differs from the control, but the event string uses checkBoxSCCM, and
        /// handlers on the sheet side see only that string.
        /// </summary>
        private void checkSCCM_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxSCCM.Checked == true)
            {
                checkBoxThisComputerOnly.Checked = false;
                checkBoxMultipleComputers.Checked = false;
                checkBoxArchive.Checked = false;
                checkBoxAzureLog.Checked = false;
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxSCCM_Checked");
            }
        }

        private void checkBoxAzureLog_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxAzureLog.Checked == true)
            {
                checkBoxThisComputerOnly.Checked = false;
                checkBoxMultipleComputers.Checked = false;
                checkBoxArchive.Checked = false;
                checkBoxSCCM.Checked = false;
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxAzureLog_Checked");
            }
        }

        private void buttonDataSourceAdvanced_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonDataSourceAdvanced_Click");

        }

        private void buttonGetExistingData_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonGetExistingData_Click");
        }

        private void buttonGetExistingDataFiltered_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonGetExistingDataFiltered_Click");
        }

        /// <summary>
        /// Checking sends the event first and then enables Freeze; unchecking resets Freeze to its
        /// "Freeze" label and image and disables it, so a later re-check always starts unfrozen.
        /// </summary>
        private void checkBoxReceiveNewEvents_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxReceiveNewEvents.Checked == true)
            {
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxReceiveNewEvents_Checked");
                buttonFreeze.Enabled = true;
            }
            else
            {
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxReceiveNewEvents_UnChecked");
                buttonFreeze.Label = "Freeze";
                buttonFreeze.OfficeImageId = "ChartShowData";
                buttonFreeze.Enabled = false;
            }
        }

        /// <summary>
        /// The button's label is its only state: "Freeze" means not frozen, so a click switches to
        /// "UnFreeze" and sends ".Freeze"; any other label sends ".UnFreeze". These label strings
        /// must match the ones set in checkBoxReceiveNewEvents_Click.
        /// </summary>
        private void buttonFreeze_Click(object sender, RibbonControlEventArgs e)
        {
            // The cast assumes the handler is wired only to a RibbonButton.
            RibbonButton currentButton = (RibbonButton)sender;
            if (currentButton.Label == "Freeze")
            {
                currentButton.Label = "UnFreeze";
                currentButton.OfficeImageId = "CancelRequest";
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonFreeze_Click.Freeze");
            }
            else
            {
                currentButton.Label = "Freeze";
                currentButton.OfficeImageId = "ChartShowData";
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonFreeze_Click.UnFreeze");
            }
        }

        private void buttonClearWorksheet_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonClearWorksheet_Click");
        }

        private void buttonAuthorization_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonAuthorization_Click");

        }
        private void buttonChart_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonChart_Click");

        }
        //sends the event to the sheet that can react to it
        private void SendSecRMMRibbonEventToActiveSecRMMExcelSheet(string stringEvent_in)
        {
            // Stays null unless the active worksheet's Tag holds a secRMMExcelSheet; in that case
            // the event is not raised.
            secRMMExcelSheet oSecRMMExcelSheet = null;
            Worksheet oSheet = null;
            // ActiveSheet may not convert to a VSTO Worksheet, and any exception here is
            // discarded, leaving oSheet null.
            try
            {
                oSheet = Globals.Factory.GetVstoObject(Globals.ThisWorkbook.Application.ActiveSheet);
            }
            catch (Exception) { }
            if (oSheet != null)
            {
                if (oSheet.Tag != null)
                {
                    // A Tag of any other type is ignored, so only sheets that registered a
                    // secRMMExcelSheet receive ribbon events.
                    if (oSheet.Tag is secRMMExcelSheet)
                    {
                        oSecRMMExcelSheet = (secRMMExcelSheet)oSheet.Tag;
                    }
                    if (oSecRMMExcelSheet != null)
                    {
                        // For example, a click on the chart button raises the event with
                        // "secRMMRibbon.buttonChart_Click" and the sheet object from the Tag.
                        secRMMRibbonEvent(this, new secRMMRibbonEventArgs(stringEvent_in, oSecRMMExcelSheet));
                    }
                }
            }
        }

        #endregion

        #region Filter button events
        /// <summary>
        /// Clears every category box and reapplies; because the resulting list is empty,
        /// ProcessFilterRequest checks All again, so clicking All can never leave it unchecked.
        /// </summary>
        private void checkBoxFilterAll_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterOnlineOffline.Checked = false;
            checkBoxFilterWrites.Checked = false;
            checkBoxFilterAuthorizationFailures.Checked = false;
            checkBoxFilterAdministation.Checked = false;
            checkBoxFilterSafeCopy.Checked = false;
            ProcessFilterRequest();
        }
        /// <summary>
        /// Each category handler unchecks All before rebuilding the filter, so All and specific
        /// categories are not checked together.
        /// </summary>
        private void checkBoxFilterOnlineOffline_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterAll.Checked = false;
            ProcessFilterRequest();

        }
        private void checkBoxFilterWrites_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterAll.Checked = false;
            ProcessFilterRequest();
        }
        private void checkBoxFilterAuthorizationFailures_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterAll.Checked = false;
            ProcessFilterRequest();
        }
        private void checkBoxFilterAdministation_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterAll.Checked = false;
            ProcessFilterRequest();
        }
        private void checkBoxFilterSafeCopy_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterAll.Checked = false;
            ProcessFilterRequest();

        }
        /// <summary>
        /// Keeps the two detail-level boxes opposite: checking Simple unchecks Detailed, and
        /// unchecking Simple checks Detailed.
        /// </summary>
        private void checkBoxFilterDetailLevelSimple_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterDetailLevelDetailed.Checked = !checkBoxFilterDetailLevelSimple.Checked;
            ProcessFilterRequest();
        }

        private void checkBoxFilterDetailLevelDetailed_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterDetailLevelSimple.Checked = !checkBoxFilterDetailLevelDetailed.Checked;
            ProcessFilterRequest();
        }
        /// <summary>
        /// Builds the filter from the category check boxes in a fixed order, e.g. Writes and
        /// SafeCopy checked gives ["WRITE COMPLETED", "WRITE STARTED", "SAFECOPY"]. When only All
        /// is checked the list is empty, and that empty list is what ApplyFilter receives. Public,
        /// so other code can reapply the current ribbon filter.
        /// </summary>
        public void ProcessFilterRequest()
        {
            List<string> lstrFilter = new List<string>();
            if (checkBoxFilterOnlineOffline.Checked == true)
            {
                lstrFilter.Add("ONLINE");
                lstrFilter.Add("OFFLINE");
            }
            if (checkBoxFilterWrites.Checked == true)
            {
                lstrFilter.Add("WRITE COMPLETED");
                lstrFilter.Add("WRITE STARTED");
            }
            if (checkBoxFilterAuthorizationFailures.Checked == true)
            {
                lstrFilter.Add("ALLOW BITLOCKER ONLY ACTIVE");
                lstrFilter.Add("ALLOW RMS FILES ONLY ACTIVE");
                lstrFilter.Add("BLOCK CD/DVD WRITES ACTIVE");
                lstrFilter.Add("BLOCK PROGRAMS ON DEVICE ACTIVE");
                lstrFilter.Add("BLOCK MACROS ON DEVICE ACTIVE");
                lstrFilter.Add("INTERNAL ID AUTHORIZATION");
                lstrFilter.Add("PROGRAM AUTHORIZATION");
                lstrFilter.Add("SERIAL # AUTHORIZATION");
                lstrFilter.Add("SOURCE DIRECTORY AUTHORIZATION");
                lstrFilter.Add("SOURCE FILE EXTENSION AUTHORIZATION");
                lstrFilter.Add("UNKNOWN SOURCE");
                lstrFilter.Add("USER AUTHORIZATION");
            }
            if (checkBoxFilterAdministation.Checked == true)
            {
                lstrFilter.Add("Property change");
                lstrFilter.Add("Configuration change");
            }
            if (checkBoxFilterSafeCopy.Checked == true)
            {
                lstrFilter.Add("SAFECOPY");
            }
            if (lstrFilter.Count == 0)
            {
                //here the user has removed all filters. Put back the All filter
                checkBoxFilterAll.Checked = true;
            }
            // As in the routing method above, a sheet that is not a worksheet (e.g. a chart sheet)
            // leaves oSheet null and the filter is not applied.
            Worksheet oSheet = null;
            try
            {
                oSheet = Globals.Factory.GetVstoObject(Globals.ThisWorkbook.Application.ActiveSheet);
            }
            catch (Exception) { }
            // Like the event routing, the filter reaches only a worksheet whose Tag is a
            // secRMMExcelSheet.
            if (oSheet != null && oSheet.Tag != null)
            {
                if (oSheet.Tag is secRMMExcelSheet)
                {
                    // The detail level is assigned before ApplyFilter runs; Simple is used
                    // whenever Detailed is unchecked.
                    if (checkBoxFilterDetailLevelDetailed.Checked == true)
                    {
                        ((secRMMExcelSheet)oSheet.Tag).FilterDetailLevel = secRMMExcelSheet.m_enumFilterDetailLevel.Detailed;
                    }
                    else
                    {
                        ((secRMMExcelSheet)oSheet.Tag).FilterDetailLevel = secRMMExcelSheet.m_enumFilterDetailLevel.Simple;
                    }
                    ((secRMMExcelSheet)oSheet.Tag).ApplyFilter(lstrFilter);
                }
            }
        }
        #endregion

        /// <summary>
        /// CodeBase is a file URI, so it goes through Uri.LocalPath to get a directory path; the
        /// message shows the workbook's full name, the assembly's full name and that directory.
        /// </summary>
        private void buttonAbout_Click(object sender, RibbonControlEventArgs e)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            Uri uri = new Uri(thisAssembly.CodeBase);
            string path = System.IO.Path.GetDirectoryName(uri.LocalPath);
            MessageBox.Show("Workbook: " + Globals.ThisWorkbook.FullName + "\n\nsecRMM Dll:\n" + thisAssembly.FullName +"\nlocation: "+ path , "secRMM Excel AddIn");
        }
      
        /// <summary>
        /// Opens the PDF guide from the add-in assembly's directory with the system's default
        /// handler for that file.
        /// </summary>
        private void buttonHelp_Click(object sender, RibbonControlEventArgs e)
        {
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(uri.LocalPath) + @"\secRMMExcelAddInAdministratorGuide.pdf");
        }

        /// <summary>
        /// The event string names MultipleComputers rather than Batch, and the sheet must listen
        /// for that exact string.
        /// </summary>
        private void buttonGetExistingDataBatch_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonGetExistingDataMultipleComputers_Click");

        }
    }
}
