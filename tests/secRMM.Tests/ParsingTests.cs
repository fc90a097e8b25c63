/*
 * Checks secRMMEventBaseClass.CreateEventRecord, which turns an event id, a time, a computer and
 * message text into a record of 25 column values. It also checks the record's Output in csv, xml,
 * html and json. Families supplies, for each id, a message in the layout that id's family reads,
 * the event name expected in column 0, and a FieldOffset whose value sits at that offset minus
 * one. The other tests cover an id with no family, the smaller column set of OnlyRelevantColumns,
 * the colour of online rows, and values with commas, quotes and line breaks in csv and json.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using secRMMParsing;
using Xunit;
using static secRMM.Tests.TestSupport;
using FieldOffset = secRMMParsing.secRMMEventBaseClass.FieldOffset;

namespace secRMM.Tests
{
    public class ParsingTests
    {
        /// <summary>
        /// The User column is expected to hold only the part between "User: " and the comma, not
        /// the SID.
        /// </summary>
        const string User = "User: CONTOSO\\bob, SID: S-1-5-21-7";

        /// <summary>
        /// Joined with CR LF, as the event messages are.
        /// </summary>
        static string Lines(params string[] lines) { return string.Join("\r\n", lines); }

        /// <summary>
        /// Each row: event id, message, expected event name, column to check and the value expected
        /// there.
        /// </summary>
        public static TheoryData<long, string, string, FieldOffset, string> Families()
        {
            // Write layout: header, device, status, target file, source files, user, program and
            // additional info lines.
            string write = Lines("Head", Device, "Status: ok", "Target File: E:\\a.txt", "Source File(s): C:\\a.txt, Size: 10, LastWriteTime: 01/02/2026", User, "Program: C:\\x.exe, PID: 42", "Additional Event Info: none");
            string online = Lines("Head", Device, "Status: ok", User);
            // Ids 300 and 600 take the plain text whole into the Message column. Ids 700 and 701
            // have the user line right after the header, with no device line.
            return new TheoryData<long, string, string, FieldOffset, string>
            {
                { 300, "Scan finished", "EXTERNAL", FieldOffset.Message, "Scan finished" },
                { 400, online, "ONLINE", FieldOffset.User, "CONTOSO\\bob" },
                { 401, write, "WRITE STARTED", FieldOffset.User, "CONTOSO\\bob" },
                { 402, write, "WRITE COMPLETED", FieldOffset.User, "CONTOSO\\bob" },
                { 403, online, "OFFLINE", FieldOffset.User, "CONTOSO\\bob" },
                { 500, write, "USER AUTHORIZATION", FieldOffset.User, "CONTOSO\\bob" },
                { 501, write, "PROGRAM AUTHORIZATION", FieldOffset.User, "CONTOSO\\bob" },
                { 507, online, "SERIAL # AUTHORIZATION", FieldOffset.User, "CONTOSO\\bob" },
                { 512, online, "ALLOW BITLOCKER ONLY ACTIVE", FieldOffset.User, "CONTOSO\\bob" },
                { 514, Lines("Head", Device, "Status: blocked", User, "Program: C:\\x.exe, PID: 42"), "BLOCK PROGRAMS ON DEVICE ACTIVE", FieldOffset.User, "CONTOSO\\bob" },
                { 600, "Running in trial mode", "LICENSING", FieldOffset.Message, "Running in trial mode" },
                { 700, Lines("Head", User, "Action: secRMM Property changed", "Property name: AllowedUsers", "New property value: bob", "Previous property value: alice", "Property set for: all", "Status: ok", "Additional Event Info: none"), "Property change", FieldOffset.User, "CONTOSO\\bob" },
                { 701, Lines("Head", User, "Action: secRMM Configuration set", "Configuration name: SNMP", "Status: ok", "Additional Event Info: none"), "Configuration change", FieldOffset.User, "CONTOSO\\bob" },
                { 805, Lines("Head", "Copy approved", User, "Program: C:\\x.exe, PID: 42"), "SAFECOPY", FieldOffset.User, "CONTOSO\\bob" },
                { 900, Lines("Head", Device, "Status: ok", "Hash: ABC", User, "Additional Event Info: none"), "APP INSTALLED", FieldOffset.User, "CONTOSO\\bob" },
            };
        }

        [Theory]
        [MemberData(nameof(Families))]
        public void CreateEventRecord_gives_the_25_columns_of_each_family(long id, string message, string eventName, FieldOffset column, string value)
        {
            // 4 March 2026 05:06:07, expected back in column 1 as "03/04/2026 05:06:07", month
            // first.
            secRMMEventBaseClass record = secRMMEventBaseClass.CreateEventRecord(id, new DateTime(2026, 3, 4, 5, 6, 7), "PC1", message);

            Assert.NotNull(record);
            Assert.Equal(25, record.ListColumValues.Count);
            Assert.Equal(eventName, record.ListColumValues[0]);
            Assert.Equal("03/04/2026 05:06:07", record.ListColumValues[1]);
            Assert.Equal("PC1", record.ListColumValues[2]);
            // FieldOffset counts from one, the list from zero, hence the minus one. Trim keeps
            // surrounding whitespace out of the comparison.
            Assert.Equal(value, record.ListColumValues[(int)column - 1].Trim());
        }

        [Fact]
        public void CreateEventRecord_gives_null_for_an_unknown_id()
        {
            // An id with no family gives null rather than throwing.
            Assert.Null(secRMMEventBaseClass.CreateEventRecord(123, DateTime.Now, "PC1", "text"));
        }

        [Fact]
        public void Output_renders_only_the_relevant_columns_of_the_family()
        {
            secRMMEventBaseClass record = secRMMEventBaseClass.CreateEventRecord(805, new DateTime(2026, 3, 4, 5, 6, 7), "PC1",
                Lines("Head", "Copy approved", User, "Program: C:\\x.exe, PID: 42"));

            // Same record in two modes and two formats, to compare what each keeps.
            string all = record.Output("AllColumns", "csv");
            string relevant = record.Output("OnlyRelevantColumns", "xml");

            Assert.Contains("SAFECOPY", all);
            Assert.Contains("CONTOSO", all);
            Assert.Contains("Copy approved", relevant);
            // OnlyRelevantColumns keeps the message line of the SAFECOPY family but drops its user
            // column.
            Assert.DoesNotContain("CONTOSO", relevant);
            // For the 506 family, the "Authorized Internal IDs List" line is what goes into the
            // xml Message element.
            Assert.Contains("<Message>Authorized Internal IDs List: USB2</Message>", secRMMEventBaseClass.CreateEventRecord(506, DateTime.Now, "PC1",
                Lines("Head", Device, "Status: blocked", "Target File: E:\\run.exe", "Source File(s): PC1 E:", User, "Program: C:\\x.exe, PID: 42", "Authorized Internal IDs List: USB2")).Output("OnlyRelevantColumns", "xml"));
        }

        [Theory]
        [InlineData("Additional SmartPhone Info: Login NOT PERFORMED", "Red")]
        [InlineData("BitLocker encryption failed", "Red")]
        [InlineData("BitLocker encryption succeeded. Drive E:", "Green")]
        public void Online_events_are_coloured_by_their_additional_info(string info, string colour)
        {
            // Online layout with one extra last line, whose text is expected to decide the row
            // colour.
            secRMMEventBaseClass record = secRMMEventBaseClass.CreateEventRecord(400, DateTime.Now, "PC1",
                Lines("Head", Device, "Status: ok", User, info));

            // The colour is checked in the html output's bgcolor attribute.
            Assert.Contains("bgcolor=\"" + colour + "\"", record.Output("AllColumns", "html"));
        }

        [Fact]
        public void Output_keeps_each_value_whole_in_csv_and_json()
        {
            // en-GB writes dates day first; the output must still keep each value whole in that
            // culture.
            InCulture("en-GB", () =>
            {
                DateTime time = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Local);
                secRMMEventBaseClass record = secRMMEventBaseClass.CreateEventRecord(401, time, "PC1",
                    Lines("Head", Device, "Status: ok", "Target File: E:\\a.txt", "Source File(s): C:\\a.txt", User, "Program: C:\\x.exe, /q, PID: 42", "Zip Contents: a, b & \"c\".txt", "d.txt"));
                // Expected AdditionalProgramInfo: the "/q" between program path and PID, then
                // every following line, joined with LF.
                string info = "/q\nZip Contents: a, b & \"c\".txt\nd.txt";

                // The csv line must end with this value as one quoted field, its inner quotes
                // doubled, so the commas inside don't split it.
                Assert.EndsWith(",\"" + info.Replace("\"", "\"\"") + "\"", record.Output("AllColumns", "csv"));
                var json = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(record.Output("AllColumns", "json"));
                Assert.Equal(info, json["AdditionalProgramInfo"]);
                // json Time is the event time in UTC, formatted by ToString in the culture current
                // here, en-GB.
                Assert.Equal(time.ToUniversalTime().ToString(), json["Time"]);
            });
        }
    }
}
