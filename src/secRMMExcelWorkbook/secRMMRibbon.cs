using System;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System.Windows.Forms;


namespace secRMMExcelWorkbook
{
    public partial class secRMMRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        public event secRMMRibbonEventHandlerDelegate secRMMRibbonEvent;

        private void secRMMRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            Globals.Ribbons.secRMMRibbon.checkBoxThisComputerOnly.Label = "secRMM";
            Globals.Ribbons.secRMMRibbon.checkBoxMultipleComputers.Label = "secRMMCentral";
            RibbonUI.ActivateTabMso("TabAddIns");
        }


        private void checkBoxThisComputerOnly_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxThisComputerOnly.Checked)
            {
                checkBoxMultipleComputers.Checked = false;
                checkBoxArchive.Checked = false;
                checkBoxSCCM.Checked = false;
                checkBoxAzureLog.Checked = false;
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxThisComputerOnly_Checked" );
            }
        }

        private void checkBoxMultipleComputers_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxMultipleComputers.Checked)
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
            if (checkBoxArchive.Checked)
            {
                checkBoxThisComputerOnly.Checked = false;
                checkBoxMultipleComputers.Checked = false;
                checkBoxSCCM.Checked = false;
                checkBoxAzureLog.Checked = false;
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxArchive_Checked");
            }

        }

        private void checkSCCM_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxSCCM.Checked)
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
            if (checkBoxAzureLog.Checked)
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

        /*-------------------------------------------------------------------*/
        private void buttonGetExistingData_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonGetExistingData_Click");
        }
        /*-------------------------------------------------------------------*/
        private void buttonGetExistingDataFiltered_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonGetExistingDataFiltered_Click");
        }


        private void checkBoxReceiveNewEvents_Click(object sender, RibbonControlEventArgs e)
        {
            if (checkBoxReceiveNewEvents.Checked)
            {
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxReceiveNewEvents_Checked");
                this.buttonFreeze.Enabled = true;
            }
            else
            {
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.checkBoxReceiveNewEvents_UnChecked");
                buttonFreeze.Label = "Freeze";
                buttonFreeze.OfficeImageId = "ChartShowData";
                buttonFreeze.Enabled = false;
            }
        }

        private void buttonFreeze_Click(object sender, RibbonControlEventArgs e)
        {
            RibbonButton button = (RibbonButton)sender;
            if (button.Label == "Freeze")
            {
                button.Label = "UnFreeze";
                button.OfficeImageId = "CancelRequest";
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonFreeze_Click.Freeze");
            }
            else
            {
                button.Label = "Freeze";
                button.OfficeImageId = "ChartShowData";
                SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonFreeze_Click.UnFreeze");
            }

        }

        private void buttonClearWorksheet_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonClearWorksheet_Click");
        }
        /*-------------------------------------------------------------------*/
        private void buttonAuthorization_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonAuthorization_Click");
        }
        /*-------------------------------------------------------------------*/
        private void buttonChart_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonChart_Click");
        }
        /*-------------------------------------------------------------------*/
        private void SendSecRMMRibbonEventToActiveSecRMMExcelSheet(string stringEvent_in)
        {
            secRMMExcelSheet secRMMSheet = null;
            Microsoft.Office.Tools.Excel.Worksheet tempWorkSheet = null;

            try
            {
                tempWorkSheet = Globals.Factory.GetVstoObject(Globals.ThisWorkbook.Application.ActiveSheet);
            }
            catch (Exception)
            {}

            if (tempWorkSheet != null)
                if (tempWorkSheet.Tag != null)
            {
                if (tempWorkSheet.Tag is secRMMExcelSheet)
                {
                    secRMMSheet = (secRMMExcelSheet)tempWorkSheet.Tag;
                }
                if (secRMMSheet != null)
                {
                    secRMMRibbonEvent(this, new secRMMRibbonEventArgs(stringEvent_in, secRMMSheet));
                }
            }
        }

        /*-------------------------------------------------------------------*/

        private void checkBoxFilterAll_Click(object sender, RibbonControlEventArgs e)
        {
            checkBoxFilterOnlineOffline.Checked = false;
            checkBoxFilterWrites.Checked = false;
            checkBoxFilterAuthorizationFailures.Checked = false;
            checkBoxFilterAdministation.Checked = false;
            checkBoxFilterSafeCopy.Checked = false;
            ProcessFilterRequest();
        }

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

        private void checkBoxFilterDetailLevelSimple_Click(object sender, RibbonControlEventArgs e)
        {
            this.checkBoxFilterDetailLevelDetailed.Checked = !this.checkBoxFilterDetailLevelSimple.Checked;
            ProcessFilterRequest();
        }

        private void checkBoxFilterDetailLevelDetailed_Click(object sender, RibbonControlEventArgs e)
        {
            this.checkBoxFilterDetailLevelSimple.Checked = !this.checkBoxFilterDetailLevelDetailed.Checked;
            ProcessFilterRequest();
        }

        public void ProcessFilterRequest()
        {
            List<string> listFilter = new List<string>();

            if (checkBoxFilterOnlineOffline.Checked)
            {
                listFilter.Add("ONLINE");
                listFilter.Add("OFFLINE");
            }

            if (checkBoxFilterWrites.Checked)
            {
                listFilter.Add("WRITE COMPLETED");
                listFilter.Add("WRITE STARTED");
            }

            if (checkBoxFilterAuthorizationFailures.Checked)
            {
                listFilter.Add("ALLOW BITLOCKER ONLY ACTIVE");
                listFilter.Add("ALLOW RMS FILES ONLY ACTIVE");
                listFilter.Add("BLOCK CD/DVD WRITES ACTIVE");
                listFilter.Add("BLOCK PROGRAMS ON DEVICE ACTIVE");
				listFilter.Add("BLOCK MACROS ON DEVICE ACTIVE");
				listFilter.Add("INTERNAL ID AUTHORIZATION");
                listFilter.Add("PROGRAM AUTHORIZATION");
                listFilter.Add("SERIAL # AUTHORIZATION");
                listFilter.Add("SOURCE DIRECTORY AUTHORIZATION");
                listFilter.Add("SOURCE FILE EXTENSION AUTHORIZATION");
                listFilter.Add("UNKNOWN SOURCE");
                listFilter.Add("USER AUTHORIZATION");
            }

            if (checkBoxFilterAdministation.Checked)
            {
                listFilter.Add("Property change");
                listFilter.Add("Configuration change");
            }

            if (checkBoxFilterSafeCopy.Checked)
            {
                listFilter.Add("SAFECOPY");
            }

            if (listFilter.Count == 0)
            {
                checkBoxFilterAll.Checked = true;
            }
            Microsoft.Office.Tools.Excel.Worksheet tempWorkSheet = Globals.Factory.GetVstoObject(Globals.ThisWorkbook.Application.ActiveSheet);
            if (tempWorkSheet.Tag != null)
            {
                if (tempWorkSheet.Tag is secRMMExcelSheet)
                {
                    if (checkBoxFilterDetailLevelDetailed.Checked)
                    {
                        ((secRMMExcelSheet)tempWorkSheet.Tag).FilterDetailLevel = secRMMExcelSheet.m_enumFilterDetailLevel.Detailed;
                    }
                    else
                    {
                        ((secRMMExcelSheet)tempWorkSheet.Tag).FilterDetailLevel = secRMMExcelSheet.m_enumFilterDetailLevel.Simple;
                    }
                    ((secRMMExcelSheet)tempWorkSheet.Tag).ApplyFilter(listFilter);
                }
            }

        }
        private void buttonAbout_Click(object sender, RibbonControlEventArgs e)
        {
            Assembly codeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            Uri uriCodeBase = new Uri(codeAssembly.CodeBase);
            String verPath = System.IO.Path.GetDirectoryName(uriCodeBase.LocalPath.ToString());

            MessageBox.Show("Workbook: " + Globals.ThisWorkbook.FullName + "\n\nsecRMM Dll:\n" +
                            codeAssembly.FullName + "\nlocation: " + verPath,
                           "secRMM Excel AddIn");

        }

        private void buttonHelp_Click(object sender, RibbonControlEventArgs e)
        {
            Assembly codeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            Uri uriCodeBase = new Uri(codeAssembly.CodeBase);
            String verPath = System.IO.Path.GetDirectoryName(uriCodeBase.LocalPath.ToString());
            String docPath = verPath + @"\secRMMExcelAddInAdministratorGuide.pdf";

            System.Diagnostics.Process.Start(docPath);
        }

        private void buttonGetExistingDataBatch_Click(object sender, RibbonControlEventArgs e)
        {
            SendSecRMMRibbonEventToActiveSecRMMExcelSheet("secRMMRibbon.buttonGetExistingDataMultipleComputers_Click");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal secRMMRibbon secRMMRibbon
        {
            get { return this.GetRibbon<secRMMRibbon>(); }
        }

        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }
    }
}
