// The ribbon's designer part, which the Office tools generate from the ribbon designer: the tab, its two
// groups and every control the ribbon's code names, each wired to its handler.
namespace secRMMExcelWorkbook
{
    partial class secRMMRibbon
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.tabSecRMM = this.Factory.CreateRibbonTab();
            this.groupExcelAddIn = this.Factory.CreateRibbonGroup();
            this.groupFilter = this.Factory.CreateRibbonGroup();
            this.checkBoxThisComputerOnly = this.Factory.CreateRibbonCheckBox();
            this.checkBoxMultipleComputers = this.Factory.CreateRibbonCheckBox();
            this.checkBoxArchive = this.Factory.CreateRibbonCheckBox();
            this.checkBoxSCCM = this.Factory.CreateRibbonCheckBox();
            this.checkBoxAzureLog = this.Factory.CreateRibbonCheckBox();
            this.buttonDataSourceAdvanced = this.Factory.CreateRibbonButton();
            this.buttonGetExistingData = this.Factory.CreateRibbonButton();
            this.buttonGetExistingDataFiltered = this.Factory.CreateRibbonButton();
            this.buttonGetExistingDataBatch = this.Factory.CreateRibbonButton();
            this.checkBoxReceiveNewEvents = this.Factory.CreateRibbonCheckBox();
            this.buttonFreeze = this.Factory.CreateRibbonButton();
            this.buttonClearWorksheet = this.Factory.CreateRibbonButton();
            this.buttonAuthorization = this.Factory.CreateRibbonButton();
            this.buttonChart = this.Factory.CreateRibbonButton();
            this.checkBoxFilterAll = this.Factory.CreateRibbonCheckBox();
            this.checkBoxFilterOnlineOffline = this.Factory.CreateRibbonCheckBox();
            this.checkBoxFilterWrites = this.Factory.CreateRibbonCheckBox();
            this.checkBoxFilterAuthorizationFailures = this.Factory.CreateRibbonCheckBox();
            this.checkBoxFilterAdministation = this.Factory.CreateRibbonCheckBox();
            this.checkBoxFilterSafeCopy = this.Factory.CreateRibbonCheckBox();
            this.checkBoxFilterDetailLevelSimple = this.Factory.CreateRibbonCheckBox();
            this.checkBoxFilterDetailLevelDetailed = this.Factory.CreateRibbonCheckBox();
            this.buttonAbout = this.Factory.CreateRibbonButton();
            this.buttonHelp = this.Factory.CreateRibbonButton();
            //
            // tabSecRMM
            //
            this.tabSecRMM.Label = "secRMM";
            this.tabSecRMM.Name = "tabSecRMM";
            this.tabSecRMM.Groups.Add(this.groupExcelAddIn);
            this.tabSecRMM.Groups.Add(this.groupFilter);
            //
            // groupExcelAddIn
            //
            this.groupExcelAddIn.Label = "Data";
            this.groupExcelAddIn.Name = "groupExcelAddIn";
            //
            // groupFilter
            //
            this.groupFilter.Label = "Filter";
            this.groupFilter.Name = "groupFilter";
            //
            // checkBoxThisComputerOnly
            //
            this.groupExcelAddIn.Items.Add(this.checkBoxThisComputerOnly);
            this.checkBoxThisComputerOnly.Label = "This computer";
            this.checkBoxThisComputerOnly.Name = "checkBoxThisComputerOnly";
            this.checkBoxThisComputerOnly.Checked = true;
            this.checkBoxThisComputerOnly.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxThisComputerOnly_Click);
            //
            // checkBoxMultipleComputers
            //
            this.groupExcelAddIn.Items.Add(this.checkBoxMultipleComputers);
            this.checkBoxMultipleComputers.Label = "Multiple computers";
            this.checkBoxMultipleComputers.Name = "checkBoxMultipleComputers";
            this.checkBoxMultipleComputers.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxMultipleComputers_Click);
            //
            // checkBoxArchive
            //
            this.groupExcelAddIn.Items.Add(this.checkBoxArchive);
            this.checkBoxArchive.Label = "Archive";
            this.checkBoxArchive.Name = "checkBoxArchive";
            this.checkBoxArchive.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxArchive_Click);
            //
            // checkBoxSCCM
            //
            this.groupExcelAddIn.Items.Add(this.checkBoxSCCM);
            this.checkBoxSCCM.Label = "SCCM";
            this.checkBoxSCCM.Name = "checkBoxSCCM";
            this.checkBoxSCCM.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkSCCM_Click);
            //
            // checkBoxAzureLog
            //
            this.groupExcelAddIn.Items.Add(this.checkBoxAzureLog);
            this.checkBoxAzureLog.Label = "Azure Log";
            this.checkBoxAzureLog.Name = "checkBoxAzureLog";
            this.checkBoxAzureLog.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxAzureLog_Click);
            //
            // buttonDataSourceAdvanced
            //
            this.groupExcelAddIn.Items.Add(this.buttonDataSourceAdvanced);
            this.buttonDataSourceAdvanced.Label = "Advanced...";
            this.buttonDataSourceAdvanced.Name = "buttonDataSourceAdvanced";
            this.buttonDataSourceAdvanced.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonDataSourceAdvanced_Click);
            //
            // buttonGetExistingData
            //
            this.groupExcelAddIn.Items.Add(this.buttonGetExistingData);
            this.buttonGetExistingData.Label = "Get existing data";
            this.buttonGetExistingData.Name = "buttonGetExistingData";
            this.buttonGetExistingData.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonGetExistingData_Click);
            //
            // buttonGetExistingDataFiltered
            //
            this.groupExcelAddIn.Items.Add(this.buttonGetExistingDataFiltered);
            this.buttonGetExistingDataFiltered.Label = "Get existing data (filtered)";
            this.buttonGetExistingDataFiltered.Name = "buttonGetExistingDataFiltered";
            this.buttonGetExistingDataFiltered.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonGetExistingDataFiltered_Click);
            //
            // buttonGetExistingDataBatch
            //
            this.groupExcelAddIn.Items.Add(this.buttonGetExistingDataBatch);
            this.buttonGetExistingDataBatch.Label = "Get existing data (batch)";
            this.buttonGetExistingDataBatch.Name = "buttonGetExistingDataBatch";
            this.buttonGetExistingDataBatch.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonGetExistingDataBatch_Click);
            //
            // checkBoxReceiveNewEvents
            //
            this.groupExcelAddIn.Items.Add(this.checkBoxReceiveNewEvents);
            this.checkBoxReceiveNewEvents.Label = "Receive new events";
            this.checkBoxReceiveNewEvents.Name = "checkBoxReceiveNewEvents";
            this.checkBoxReceiveNewEvents.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxReceiveNewEvents_Click);
            //
            // buttonFreeze
            //
            this.groupExcelAddIn.Items.Add(this.buttonFreeze);
            this.buttonFreeze.Label = "Freeze";
            this.buttonFreeze.Name = "buttonFreeze";
            this.buttonFreeze.Enabled = false;
            this.buttonFreeze.OfficeImageId = "ChartShowData";
            this.buttonFreeze.ShowImage = true;
            this.buttonFreeze.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonFreeze_Click);
            //
            // buttonClearWorksheet
            //
            this.groupExcelAddIn.Items.Add(this.buttonClearWorksheet);
            this.buttonClearWorksheet.Label = "Clear worksheet";
            this.buttonClearWorksheet.Name = "buttonClearWorksheet";
            this.buttonClearWorksheet.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonClearWorksheet_Click);
            //
            // buttonAuthorization
            //
            this.groupExcelAddIn.Items.Add(this.buttonAuthorization);
            this.buttonAuthorization.Label = "Authorization";
            this.buttonAuthorization.Name = "buttonAuthorization";
            this.buttonAuthorization.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonAuthorization_Click);
            //
            // buttonChart
            //
            this.groupExcelAddIn.Items.Add(this.buttonChart);
            this.buttonChart.Label = "Chart";
            this.buttonChart.Name = "buttonChart";
            this.buttonChart.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonChart_Click);
            //
            // checkBoxFilterAll
            //
            this.groupFilter.Items.Add(this.checkBoxFilterAll);
            this.checkBoxFilterAll.Label = "All";
            this.checkBoxFilterAll.Name = "checkBoxFilterAll";
            this.checkBoxFilterAll.Checked = true;
            this.checkBoxFilterAll.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterAll_Click);
            //
            // checkBoxFilterOnlineOffline
            //
            this.groupFilter.Items.Add(this.checkBoxFilterOnlineOffline);
            this.checkBoxFilterOnlineOffline.Label = "Online/Offline";
            this.checkBoxFilterOnlineOffline.Name = "checkBoxFilterOnlineOffline";
            this.checkBoxFilterOnlineOffline.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterOnlineOffline_Click);
            //
            // checkBoxFilterWrites
            //
            this.groupFilter.Items.Add(this.checkBoxFilterWrites);
            this.checkBoxFilterWrites.Label = "Writes";
            this.checkBoxFilterWrites.Name = "checkBoxFilterWrites";
            this.checkBoxFilterWrites.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterWrites_Click);
            //
            // checkBoxFilterAuthorizationFailures
            //
            this.groupFilter.Items.Add(this.checkBoxFilterAuthorizationFailures);
            this.checkBoxFilterAuthorizationFailures.Label = "Authorization failures";
            this.checkBoxFilterAuthorizationFailures.Name = "checkBoxFilterAuthorizationFailures";
            this.checkBoxFilterAuthorizationFailures.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterAuthorizationFailures_Click);
            //
            // checkBoxFilterAdministation
            //
            this.groupFilter.Items.Add(this.checkBoxFilterAdministation);
            this.checkBoxFilterAdministation.Label = "Administration";
            this.checkBoxFilterAdministation.Name = "checkBoxFilterAdministation";
            this.checkBoxFilterAdministation.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterAdministation_Click);
            //
            // checkBoxFilterSafeCopy
            //
            this.groupFilter.Items.Add(this.checkBoxFilterSafeCopy);
            this.checkBoxFilterSafeCopy.Label = "SafeCopy";
            this.checkBoxFilterSafeCopy.Name = "checkBoxFilterSafeCopy";
            this.checkBoxFilterSafeCopy.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterSafeCopy_Click);
            //
            // checkBoxFilterDetailLevelSimple
            //
            this.groupFilter.Items.Add(this.checkBoxFilterDetailLevelSimple);
            this.checkBoxFilterDetailLevelSimple.Label = "Simple";
            this.checkBoxFilterDetailLevelSimple.Name = "checkBoxFilterDetailLevelSimple";
            this.checkBoxFilterDetailLevelSimple.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterDetailLevelSimple_Click);
            //
            // checkBoxFilterDetailLevelDetailed
            //
            this.groupFilter.Items.Add(this.checkBoxFilterDetailLevelDetailed);
            this.checkBoxFilterDetailLevelDetailed.Label = "Detailed";
            this.checkBoxFilterDetailLevelDetailed.Name = "checkBoxFilterDetailLevelDetailed";
            this.checkBoxFilterDetailLevelDetailed.Checked = true;
            this.checkBoxFilterDetailLevelDetailed.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBoxFilterDetailLevelDetailed_Click);
            //
            // buttonAbout
            //
            this.groupFilter.Items.Add(this.buttonAbout);
            this.buttonAbout.Label = "About";
            this.buttonAbout.Name = "buttonAbout";
            this.buttonAbout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonAbout_Click);
            //
            // buttonHelp
            //
            this.groupFilter.Items.Add(this.buttonHelp);
            this.buttonHelp.Label = "Help";
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonHelp_Click);
            //
            // secRMMRibbon
            //
            this.Name = "secRMMRibbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tabSecRMM);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.secRMMRibbon_Load);
        }

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabSecRMM;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupExcelAddIn;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupFilter;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxThisComputerOnly;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxMultipleComputers;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxArchive;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxSCCM;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxAzureLog;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonDataSourceAdvanced;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonGetExistingData;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonGetExistingDataFiltered;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonGetExistingDataBatch;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxReceiveNewEvents;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonFreeze;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonClearWorksheet;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonAuthorization;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonChart;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterAll;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterOnlineOffline;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterWrites;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterAuthorizationFailures;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterAdministation;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterSafeCopy;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterDetailLevelSimple;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox checkBoxFilterDetailLevelDetailed;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonAbout;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonHelp;
    }
}
