using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace secRMM.Tests
{
    // What the tests share: events written through the store the program reads, and a user who answers the
    // program's dialogs from another thread.
    static class TestSupport
    {
        public const string Device = "Drive: E:, Volume: STICK, Desc: USB Disk, SerialNumber: 1234ABCD, Model: Kingston, InternalID: USB1";

        // An event as the agent writes it: 400-403 and 507-510 take the online layout, the rest the write layout.
        public static void WriteEvent(int id, string user, string log = "secRMM")
        {
            string userLine = "User: TEST\\" + user + ", SID: S-1-5-21-7";
            string message = (id == 400 || id == 403 || (id >= 507 && id <= 510))
                ? string.Join("\r\n", "Head", Device, "Status: ok", userLine)
                : string.Join("\r\n", "Head", Device, "Status: ok", "Target File: E:\\a.txt", "Source File(s): C:\\a.txt, Size: 10, LastWriteTime: 01/02/2026", userLine, "Program: C:\\x.exe, PID: 42", "Additional Event Info: none");
            using (EventLog eventLog = new EventLog(log, ".", log))
                eventLog.WriteEntry(message, EventLogEntryType.Information, id);
        }

        public static void ClearLog(string log = "secRMM")
        {
            if (EventLog.Exists(log))
                using (EventLog eventLog = new EventLog(log))
                    eventLog.Clear();
        }

        // Runs the action as a user of that culture does.
        public static void InCulture(string name, Action action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        // The visible data rows that the host shows (below the title and header rows), in sheet order.
        public static string[] Rows(ExcelHost.Host host)
        {
            return host.Execute("show").Split('\n').Skip(2).Where(x => x.Contains(" | ")).Select(x => x.TrimEnd('\r')).ToArray();
        }

        // The visible open form that matches, within 30 s.
        public static Form WaitForm(Func<Form, bool> match)
        {
            for (DateTime until = DateTime.Now.AddSeconds(30); DateTime.Now < until; Thread.Sleep(100))
            {
                Form form = null;
                try { form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.IsHandleCreated && match(f)); } catch (InvalidOperationException) { }
                if (form != null)
                {
                    Thread.Sleep(200);
                    return form;
                }
            }
            throw new TimeoutException("no dialog opened");
        }

        // The form of that type or caption.
        public static Form WaitForm(string typeOrText)
        {
            return WaitForm(f => f.GetType().Name == typeOrText || f.Text == typeOrText);
        }

        // Runs the program's part here while the user's part answers its dialogs on another thread.
        public static T Answering<T>(Func<T> program, Action user)
        {
            Exception userException = null;
            Thread thread = new Thread(() => { try { user(); } catch (Exception e) { userException = e; } }) { IsBackground = true };
            thread.Start();
            T result = program();
            if (!thread.Join(30000))
                throw new TimeoutException("the user's part did not finish");
            if (userException != null)
                throw new Exception("the user's part failed", userException);
            return result;
        }

        // Answers the next message box with the given button and returns its text.
        public static string AnswerMessageBox(DialogResult answer = DialogResult.OK)
        {
            Form form = WaitForm(f => f.GetType().Name == "MessageBoxForm");
            string text = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            form.Invoke(new Action(() => form.DialogResult = answer));
            return text;
        }
    }
}
