/*
 * Counts how often each value occurs in chosen spreadsheet columns over a date/time window, in a
 * dialog that lists the charts and shows live progress. On OK, the input is checked and the time
 * column is scanned for the first and last rows inside the window. A BackgroundWorker then starts
 * one thread per selected chart; each counts the distinct values in its column and queues the
 * chart for every counted cell, and the worker drains that queue to the UI thread. A synchronizing
 * thread waits on every chart's reset event, then completes the queue and cancels the shared token
 * so the drain ends and the dialog closes. The chart threads read row bounds set during
 * validation, so validation must come first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using static System.Windows.Input.Keyboard;
using System.Windows.Markup;
using System.CodeDom.Compiler;
using System.Windows.Media.Animation;
using System.Threading;

//https://www.nuget.org/packages/Extended.Wpf.Toolkit/
using Xceed.Wpf.Toolkit.Primitives;

using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range; // Mono's mscorlib also has a System.Range
using static System.Net.Mime.MediaTypeNames;

namespace secRMMExcelWorkbook
{
    /// <summary>
    /// Interaction logic for WindowControlCharts.xaml
    /// </summary>
    public partial class WindowControlCharts : System.Windows.Window
    {
        /// <summary>
        /// Wraps the backing field, and the setter raises no change notification. Later code loops
        /// over this same collection to find selected charts, so selection must not change once
        /// work starts.
        /// </summary>
        public ObservableCollection<Chart> m_ObservableCollectionCharts
        {
            get
            {
                return _m_ObservableCollectionCharts;
            }
            set
            {
                _m_ObservableCollectionCharts = value;
            }
        }

        /// <summary>
        /// Start of the requested window, read by ValidUserInput and ComputeRowsToProcess; a cell
        /// counts from the first row whose DateTime value is at or after it.
        /// </summary>
        public DateTime m_DateTimeStart
        {
            get;
            set;
        }

        /// <summary>
        /// End of the requested window; the backward scan in ComputeRowsToProcess looks for the
        /// last cell at or before it.
        /// </summary>
        public DateTime m_DateTimeEnd
        {
            get;
            set;
        }

        ObservableCollection<Chart> _m_ObservableCollectionCharts = null;
        /// <summary>
        /// Lock shared between the collection synchronization registered in the constructor and the
        /// chart threads' queue adds.
        /// </summary>
        Object m_objectLockForUI = null;
        secRMMExcelSheet m_secRMMExcelSheet = null;
        /// <summary>
        /// These names must match the branches in GetColumnNameFromChartName, since any other name
        /// maps to a null column.
        /// </summary>
        List<string> m_ListOfChartNames = new List<string> { "Events", "Users", "Computers", "Devices" };
        /// <summary>
        /// Bounded to 10000 items, so a chart thread's Add blocks while the queue is full until the
        /// drain takes an item or the token is cancelled.
        /// </summary>
        BlockingCollection<Chart> m_BlockingCollection = new BlockingCollection<Chart>(10000);
        /// <summary>
        /// Stays null until the worker starts, which is why the cancel path and the chart threads
        /// check it for null.
        /// </summary>
        CancellationTokenSource m_CancellationTokenSource = null;
        Storyboard m_StoryboardFlyingText = null;
        /// <summary>
        /// Set by ValidUserInput and passed to the synchronizing thread as the size of its
        /// wait-handle array, so it must equal the number of selected charts when work starts.
        /// </summary>
        int m_intChartCountTotalSelectedByUser = 0;
        int m_intExcelRowContainingStartDate = 0;
        int m_intExcelRowContainingEndDate = 0;
        /// <summary>
        /// Inclusive row count from the start row to the end row; ProgressChanged divides by it,
        /// and each selected chart gets a copy.
        /// </summary>
        int m_intExcelRowsToProcessTotal = 0;
        Cursor m_CursorHold = null;

        public WindowControlCharts
        (
            secRMMExcelSheet secRMMExcelSheet_in,
            ObservableCollection<Chart> ObservableCollectionCharts_in,
            DateTime DateTimeStart_in,
            DateTime DateTimeEnd_in
        )
        {
            // With no chart list supplied, one entry is made per default name, each selected and
            // set to a 3D column chart.
            m_secRMMExcelSheet = secRMMExcelSheet_in;

            if (ObservableCollectionCharts_in != null)
            {
                m_ObservableCollectionCharts = ObservableCollectionCharts_in;
            }
            else
            {
                m_ObservableCollectionCharts = new ObservableCollection<Chart>();
                foreach (string stringChartName_loop in m_ListOfChartNames)
                {
                    m_ObservableCollectionCharts.Add(new Chart(true, stringChartName_loop, XlChartType.xl3DColumn));
                }
            }

            m_DateTimeStart = DateTimeStart_in;
            m_DateTimeEnd = DateTimeEnd_in;

            m_objectLockForUI = new Object();
            // Lets WPF bindings reach the collection from other threads, provided those threads
            // hold m_objectLockForUI.
            BindingOperations.EnableCollectionSynchronization(m_ObservableCollectionCharts, m_objectLockForUI);

            // The DataGrid is assigned after InitializeComponent because named elements exist only
            // once it has run.
            InitializeComponent();
            DataContext = this;
            DataGridCharts.ItemsSource = m_ObservableCollectionCharts;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Validation also sets the row bounds and the per-chart row totals, so work starts
            // only after it succeeds.
            bool boolUserInputIsValid = ValidUserInput();

            if (boolUserInputIsValid)
            {
                // The wait cursor set here stays until BackgroundWorker_OnWorkerCompleted restores
                // the saved cursor.
                m_CursorHold = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                StartBackgroundWorkerThread();

                // The storyboard is optional; if the resource is missing, work runs without the
                // animation.
                m_StoryboardFlyingText = TryFindResource("StoryboardFlyingText") as Storyboard;
                if (m_StoryboardFlyingText != null)
                {
                    TextBlockFlyingText.Visibility = Visibility.Visible;
                    m_StoryboardFlyingText.Begin();
                }
            }
        }

        private bool ValidUserInput()
        {
            bool boolUserInputIsValid = true;

            // The cursor is restored in the finally block, so a message box or a failed scan
            // cannot leave the wait cursor showing.
            m_CursorHold = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                //End date/time must be after start date/time.
                if (m_DateTimeEnd < m_DateTimeStart)
                {
                    MessageBox.Show("End date/time must be after Start date/time.", "secRMM", MessageBoxButton.OK);
                    boolUserInputIsValid = false;
                }

                if (boolUserInputIsValid)
                {
                    // The count is reset before each attempt so repeated OK presses do not add up.
                    m_intChartCountTotalSelectedByUser = 0;

                    foreach (Chart chartItem_loop in m_ObservableCollectionCharts)
                    {
                        if (chartItem_loop.m_boolSelected == true)
                        {
                            m_intChartCountTotalSelectedByUser += 1;
                        }
                    }

                    //At least one Chart must be selected.
                    if (m_intChartCountTotalSelectedByUser == 0)
                    {
                        MessageBox.Show("Please select at least one chart.", "secRMM", MessageBoxButton.OK);
                        boolUserInputIsValid = false;
                    }
                }

                if (boolUserInputIsValid)
                {
                    //Figure out what rows to process
                    boolUserInputIsValid = ComputeRowsToProcess();

                    if (boolUserInputIsValid == false)
                    {
                        MessageBox.Show("The data does not contain the date/time range you have requested.", "secRMM", MessageBoxButton.OK);
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = m_CursorHold;
            }

            return boolUserInputIsValid;
        }

        private void StartBackgroundWorkerThread()
        {
            // A new worker is created on each start, and its handlers route progress and
            // completion back to the UI thread.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_OnWorkerCompleted);
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.RunWorkerAsync();
        }

        //Runs in Background thread.
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each selected chart gets its reset event before its thread starts, and the
            // synchronizing thread starts only after all of them, so every handle it collects
            // exists.
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;

            // The workers read the token source, so it is made before they start.
            m_CancellationTokenSource = new CancellationTokenSource();

            foreach (Chart chartItem_loop in m_ObservableCollectionCharts)
            {
                if (chartItem_loop.m_boolSelected == true)
                {
                    chartItem_loop.m_ManualResetEventSlim = new ManualResetEventSlim(false);
                    Thread threadToGetDataForChart = new System.Threading.Thread(ThreadGetDataForChart);
                    threadToGetDataForChart.Start(chartItem_loop);
                }
            }

            Thread threadToSynchronizeWorkerThreads = new System.Threading.Thread(ThreadToSynchronizeWorkerThreads);
            threadToSynchronizeWorkerThreads.Start(m_intChartCountTotalSelectedByUser);

            // The loop ends once the queue is completed and drained, or once cancellation is
            // requested; the synchronizing thread cancels right after CompleteAdding, so what is
            // still queued then is reported after the loop.
            while (m_BlockingCollection.IsCompleted == false && m_CancellationTokenSource.IsCancellationRequested == false)
            {
                try
                {
                    Chart chartItemReturned = m_BlockingCollection.Take(m_CancellationTokenSource.Token);
                    // The percentage argument is not used; ProgressChanged reads everything from
                    // the Chart passed as user state.
                    backgroundWorker.ReportProgress(chartItemReturned.m_intProgress, chartItemReturned);
                    Debug.WriteLine("BackgroundWorker " + chartItemReturned.m_stringName + " : " + chartItemReturned.m_intProgress);
                }
                catch (OperationCanceledException)
                {
                    //Task has received a cancellation request.
                }
            }

            Chart chartItemLeft;
            while (m_BlockingCollection.TryTake(out chartItemLeft))
            {
                backgroundWorker.ReportProgress(chartItemLeft.m_intProgress, chartItemLeft);
            }

            // Events are disposed only after the queue is drained, and by then the synchronizing
            // thread has already passed WaitAll.
            foreach (Chart chart_loop in m_ObservableCollectionCharts)
            {
                if (chart_loop.m_boolSelected == true)
                {
                    chart_loop.m_ManualResetEventSlim.Dispose();
                }
            }

            Debug.WriteLine("BackgroundWorker_DoWork exiting.");
        }

        //Runs in Main UI thread.
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The same Chart instance arrives once per counted cell, so each report advances its
            // progress by exactly one.
            Chart chartItemReturned = ((Chart)e.UserState);

            if (chartItemReturned.m_intProgress == 0)
            {
                // On the first report the progress bar gets a visible height of 20.
                chartItemReturned.m_intProgressHeight = 20;
            }

            chartItemReturned.m_intProgress += 1;

            // Integer percentage: with 200 rows to process and progress raised from 49 to 50, the
            // result is 50 * 100 / 200 = 25, shown as "50 (25%)".
            chartItemReturned.m_intPercentageComplete = (chartItemReturned.m_intProgress * 100 / m_intExcelRowsToProcessTotal);

            chartItemReturned.m_stringProgress = string.Format("{0} ({1}%)", chartItemReturned.m_intProgress, chartItemReturned.m_intPercentageComplete);

            Debug.WriteLine("ProgressChanged " + chartItemReturned.m_stringName + " : " + chartItemReturned.m_intProgress);
        }

        //Runs in Main UI thread.
        private void BackgroundWorker_OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            Mouse.OverrideCursor = m_CursorHold;

            if (m_StoryboardFlyingText != null)
            {
                m_StoryboardFlyingText.Stop();
            }

            try
            {
                // Exceptions from setting DialogResult or from closing are ignored. Closing also
                // raises Window_Closing, which cancels a token that is already cancelled.
                DialogResult = true;

                Close();
            }
            catch (Exception)
            {
            }

            Debug.WriteLine("BackgroundWorker_OnWorkerCompleted exiting.");
        }

        private bool ComputeRowsToProcess()
        {
            bool boolSomeRowsToProcess = false;

            // The text before the first colon is used as the column letter, and the range runs
            // from the row below the header row to the sheet's current row.
            string stringColumnToSearch = secRMMExcelSheet.m_stringTimeColumn;

            // Rows found by an earlier attempt are not kept.
            m_intExcelRowContainingStartDate = 0;
            m_intExcelRowContainingEndDate = 0;

            try
            {
                //If 3 rows exist, then the first couple rows don't get searched.
                string stringColumnLetter = stringColumnToSearch.Split(':')[0];

                string stringRow = Convert.ToString(Convert.ToInt32(secRMMExcelSheet.m_stringHeaderRow) + 1);
                Range range = m_secRMMExcelSheet.m_ExcelWorksheet.Range[
                    string.Format("{0}{1}", stringColumnLetter, stringRow),
                    string.Format("{0}{1}", stringColumnLetter, m_secRMMExcelSheet.intCurrentRow.ToString())];

                // Cells are indexed from 1 within the range, so index 1 is the first row below the
                // header.
                int intExcelRowMax = range.Cells.Count;

                for (int intExcelRow = 1; intExcelRow <= intExcelRowMax; intExcelRow++)
                {
                    // An empty or non-date cell is skipped.
                    if (range.Cells[intExcelRow].Value is DateTime dateTimeCellValue && dateTimeCellValue >= m_DateTimeStart)
                    {
                        // The stored row is 3 plus the 1-based index, less 1, of the first cell at or
                        // after the start time. For example, index 1 gives row 3.
                        m_intExcelRowContainingStartDate = Int32.Parse(stringRow) + intExcelRow - 1;
                        break;
                    }
                }

                // Scans backward to find the last cell whose DateTime is at or before the end
                // time, stored as a sheet row the same way as the start row.
                for (int intExcelRow = intExcelRowMax-1; intExcelRow >= 1; intExcelRow--)
                {
                    if (range.Cells[intExcelRow].Value is DateTime dateTimeCellValue && dateTimeCellValue <= m_DateTimeEnd)
                    {
                        m_intExcelRowContainingEndDate = Int32.Parse(stringRow) + intExcelRow - 1;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Both rows must be found, and the end row must be strictly after the start row, so a
            // window matching a single row is rejected. Any exception during the scan leaves both
            // rows at zero and the method returns false.
            if(m_intExcelRowContainingStartDate != 0 && m_intExcelRowContainingEndDate!= 0)
            {
                if(m_intExcelRowContainingEndDate > m_intExcelRowContainingStartDate)
                {
                    boolSomeRowsToProcess = true;
                }
            }

            if (boolSomeRowsToProcess)
            {
                // Inclusive count: a start row of 5 and an end row of 14 give 14 - 5 + 1 = 10
                // rows.
                m_intExcelRowsToProcessTotal = (m_intExcelRowContainingEndDate - m_intExcelRowContainingStartDate) + 1;

                // The text is appended to the current header of the fourth column, so a second
                // successful validation appends it again.
                DataGridCharts.Columns[3].Header = DataGridCharts.Columns[3].Header + "Processing " + m_intExcelRowsToProcessTotal.ToString() + " rows";

                //Give all Chart objects a copy of this so we know how far we need to count.
                foreach (Chart chart_loop in m_ObservableCollectionCharts)
                {
                    if (chart_loop.m_boolSelected == true)
                    {
                        chart_loop.m_intExcelRowsToProcessTotal = m_intExcelRowsToProcessTotal;
                    }
                }
            }

            return boolSomeRowsToProcess;
        }

        //Designated Thread.
        private void ThreadToSynchronizeWorkerThreads(object object_in)
        {
            int intCharts = (int)object_in;

            // The handles are gathered in collection order and only for selected charts, matching
            // the count taken during validation.
            WaitHandle[] arrayOfWaitHandle = new WaitHandle[intCharts];

            int intIndex = 0;

            foreach (Chart chart_loop in m_ObservableCollectionCharts)
            {
                if (chart_loop.m_boolSelected == true)
                {
                    arrayOfWaitHandle[intIndex++] = chart_loop.m_ManualResetEventSlim.WaitHandle;
                }
            }

            // Blocks until every chart thread has set its event, whether it finished, was
            // cancelled, or stopped on a cancelled add.
            WaitHandle.WaitAll(arrayOfWaitHandle);

            // CompleteAdding comes before Cancel so the drain loop sees a finished queue. Anything
            // still queued when the cancel interrupts Take is picked up by the TryTake loop.
            m_BlockingCollection.CompleteAdding();

            m_CancellationTokenSource.Cancel();

            Debug.WriteLine("ThreadToSynchronizeWorkerThreads exiting.");
        }

        //Designated Thread.
        private void ThreadGetDataForChart(object object_in)
        {
            Chart chartItem = (Chart)object_in;

            // Reads only the rows from the start row to the end row that ComputeRowsToProcess
            // found, in the column mapped from the chart's name.
            string stringColumnToSearch = GetColumnNameFromChartName(chartItem.m_stringName);

            string stringColumnLetter = stringColumnToSearch.Split(':')[0];

            string stringRow = Convert.ToString(m_intExcelRowContainingStartDate);
            Range range = m_secRMMExcelSheet.m_ExcelWorksheet.Range[
                string.Format("{0}{1}", stringColumnLetter, stringRow),
                string.Format("{0}{1}", stringColumnLetter, m_intExcelRowContainingEndDate.ToString())];

            int intExcelRowMax = range.Cells.Count;

            // A SortedDictionary keeps the counts ordered by cell text; a new instance replaces
            // any counts from an earlier run.
            chartItem.m_OrderedDictionaryOfOccurrances = new System.Collections.Generic.SortedDictionary<string, int>();

            for (int intExcelRow=1; intExcelRow <= intExcelRowMax; intExcelRow++)
            {
                //Cancellation/exit requested?
                if (m_CancellationTokenSource == null)
                {
                    break;
                }
                if (m_CancellationTokenSource.IsCancellationRequested)
                {
                    Debug.WriteLine(chartItem.m_stringName + " ThreadGetDataForChart: cancelled.");
                    break;
                }

                // Empty cells are skipped and are neither counted nor reported.
                string stringCellValue = range.Cells[intExcelRow].Value;

                if (String.IsNullOrEmpty(stringCellValue) == false)
                {
                    Debug.WriteLine("Thread " + chartItem.m_stringName + " : " + intExcelRow.ToString() + " : " + chartItem.m_intProgress);

                    // The first time a value appears, its count starts at 1; later appearances add
                    // 1, so the counts sum to the number of non-empty cells read.
                    if (chartItem.m_OrderedDictionaryOfOccurrances.ContainsKey(stringCellValue) == false)
                    {
                        chartItem.m_OrderedDictionaryOfOccurrances.Add(stringCellValue, 1);
                    }
                    else
                    {
                        chartItem.m_OrderedDictionaryOfOccurrances[stringCellValue] += 1;
                    }

                    // Adding under the UI lock keeps queued items in step with the collection
                    // synchronization registered in the constructor. A full queue whose consumer
                    // has stopped on cancellation gives up the add instead of blocking.
                    try
                    {
                        lock (m_objectLockForUI)
                        {
                            m_BlockingCollection.Add(chartItem, m_CancellationTokenSource.Token);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }

            // The event is set on every path out of the loop, which is what lets WaitAll in the
            // synchronizing thread return.
            chartItem.m_ManualResetEventSlim.Set();

            Debug.WriteLine(chartItem.m_stringName + " ThreadGetDataForChart: exiting.");
        }

        /// <summary>
        /// Maps each default chart name to its configured column; any other name returns null.
        /// </summary>
        private string GetColumnNameFromChartName(string stringChartName_in)
        {
            string stringColumnToSearch = null;

            if (stringChartName_in == "Events")
            {
                stringColumnToSearch = secRMMExcelSheet.m_stringEventColumn;
            }
            else if (stringChartName_in == "Users")
            {
                stringColumnToSearch = secRMMExcelSheet.m_stringUserColumn;
            }
            else if (stringChartName_in == "Computers")
            {
                stringColumnToSearch = secRMMExcelSheet.m_stringComputerColumn;
            }
            else if (stringChartName_in == "Devices")
            {
                stringColumnToSearch = secRMMExcelSheet.m_stringSerialNumberColumn;
            }

            return stringColumnToSearch;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // If the work has not started, the token source is null and only the dialog result is
            // set. Setting DialogResult closes the window when it was shown as a dialog.
            CancelledOrWindowClosed();

            DialogResult = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing the window by any means cancels running work, so the chart threads stop at
            // their next row check.
            CancelledOrWindowClosed();
        }

        private void CancelledOrWindowClosed()
        {
            // A null check is needed because the token source exists only after
            // BackgroundWorker_DoWork has begun.
            if (m_CancellationTokenSource != null)
            {
                m_CancellationTokenSource.Cancel();
            }
        }
    }
}
