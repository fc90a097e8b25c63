/*
 * Drives the workbook through a started Host and checks the rows it builds from event records,
 * both from archive files chosen for reading and from events written to the log while reception is
 * on. The archive test reaches private members by reflection to hand the sheet a sorted file list.
 * It then clicks the read button while another thread answers the message box. The live test
 * writes events before and after turning reception on and after freezing, and polls the shown
 * rows.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ExcelHost;
using Xunit;

namespace secRMM.Tests
{
    // Archive files and live events, through the host example. Events go through Mono's file-backed store
    // (MONO_EVENTLOG_TYPE=local:<fresh folder>, set by build-and-test.sh), which the workbook reads.
    public class EventLogTests : IDisposable
    {
        /// <summary>
        /// Message in the online layout: a header line, the device line, a status line and the user
        /// line, joined with CR LF.
        /// </summary>
        static readonly string Online = string.Join("\r\n", "Head", TestSupport.Device, "Status: ok", "User: TEST\\bob, SID: S-1-5-21-7");
        // The message as the archive format writes it (see stubs/EventLogReader).
        static readonly string OnlineArchived = Online.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own Host, which Dispose
        /// stops.
        /// </summary>
        private readonly Host m_Host = Host.Start(new string[0]);

        public void Dispose()
        {
            m_Host.ShutDown();
        }

        /// <summary>
        /// Sleeps 100 ms at most intMilliseconds/100 times and stops early once enough rows show,
        /// then checks once more; 10000 gives at most 100 sleeps. A limit under 100 makes no sleep,
        /// so only the final check counts.
        /// </summary>
        private bool WaitForRows(int intCount, int intMilliseconds)
        {
            for (int i = 0; i < intMilliseconds / 100 && TestSupport.Rows(m_Host).Length < intCount; i++)
                Thread.Sleep(100);
            return TestSupport.Rows(m_Host).Length >= intCount;
        }

        [Fact]
        public void ArchiveFilesAreReadInFileNameOrder()
        {
            // A new folder named by a Guid, so only these two files are in it.
            string stringFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(stringFolder);
            string stringFirst = Path.Combine(stringFolder, "a.evtx"), stringSecond = Path.Combine(stringFolder, "b.evtx");
            // b.evtx is written first but is expected to be read second: its 403 record gives
            // PC-B's OFFLINE row, and its 400 record with a one-line message is the one that makes
            // no row.
            File.WriteAllText(stringSecond, "403\t2024-03-05T10:00:00.000Z\tPC-B\t" + OnlineArchived + "\n400\t2024-03-05T11:00:00.000Z\tPC-C\tDevice online\n");
            // a.evtx starts with a "#" line before its single record, for PC-A.
            File.WriteAllText(stringFirst, "# archive\n400\t2024-03-04T09:00:00.000Z\tPC-A\t" + OnlineArchived + "\n");

            // As the Archive check box's file dialog does for two chosen files.
            object sheet1 = Type.GetType("secRMMExcelWorkbook.Globals, secRMMExcelWorkbook").GetProperty("Sheet1", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object sheet = sheet1.GetType().GetField("m_secRMMExcelSheet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sheet1);
            // SortedList orders by key, so a.evtx comes before b.evtx whatever the insertion
            // order.
            SortedList SortedListFiles = new SortedList { { stringSecond, stringSecond }, { stringFirst, stringFirst } };
            // Only the fifth argument, the file list, is given; the rest stay null.
            sheet.GetType().GetMethod("SetTitle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sheet, new object[] { null, null, null, null, SortedListFiles, null });
            // The record whose message has none of the layout's lines can't make a row: the user is told.
            string stringMessage = null;
            // The click runs on this thread and blocks on the message box, which the other thread
            // waits for, reads and closes.
            TestSupport.Answering(() => m_Host.Execute("click buttonGetExistingData"), () => stringMessage = TestSupport.AnswerMessageBox());
            Assert.Contains("ProcessEventRecord: Exception", stringMessage);
            Assert.Contains("Computer: PC-C", stringMessage);

            string[] astringRows = TestSupport.Rows(m_Host);
            // Two rows, not three: PC-C's record made none.
            Assert.Equal(2, astringRows.Length);
            Assert.Contains("ONLINE", astringRows[0]);
            Assert.Contains("PC-A", astringRows[0]);
            Assert.Contains("OFFLINE", astringRows[1]);
            // The row holds values split out of the device and user lines, with " | " between
            // them.
            Assert.Contains("PC-B | TEST\\bob | S-1-5-21-7 | E: | STICK", astringRows[1]);
        }

        [Fact]
        public void ReceiveNewEventsAddsRowsUntilFrozen()
        {
            // Written before reception is turned on, so it must not show as a row.
            TestSupport.WriteEvent(403, "bob");   // already there: not a new event
            m_Host.Execute("click checkBoxReceiveNewEvents");
            TestSupport.WriteEvent(400, "bob");
            // Rows appear some time after the write, so the test polls for up to 10 s.
            Assert.True(WaitForRows(1, 10000), "the new event did not appear");
            Assert.Contains("ONLINE", TestSupport.Rows(m_Host)[0]);

            m_Host.Execute("click buttonFreeze");
            TestSupport.WriteEvent(402, "bob");
            // There is nothing to poll for when a row must not appear, so the test waits a fixed 2
            // s.
            Thread.Sleep(2000);
            // One row only: neither the 403 written before reception nor the 402 written after
            // freezing was added.
            Assert.Single(TestSupport.Rows(m_Host));
        }
    }
}
