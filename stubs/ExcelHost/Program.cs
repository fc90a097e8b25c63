// The host example's program: a hidden form stands for Excel's main window; commands come from stdin, one a
// line, each answered by its output and "ok". It ends on quit, at the end of stdin, or when Excel quits.
using System;
using System.Threading;
using System.Windows.Forms;

namespace ExcelHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => Console.WriteLine("error: " + e.Exception);
            Form form = new Form { ShowInTaskbar = false, Opacity = 0, Text = "Excel" };
            Host host = null;
            bool boolQuit = false;
            form.Load += (sender, e) =>
            {
                form.Visible = false;
                host = Host.Start(args, form.Handle.ToInt32());
                host.Application.Quitting += (s, ev) => { boolQuit = true; form.BeginInvoke(new Action(form.Close)); };
                form.FormClosing += (s, ev) => host.ShutDown();
                Console.WriteLine("ready");
                Thread reader = new Thread(() =>
                {
                    string line;
                    while (!boolQuit && (line = Console.ReadLine()) != null)
                    {
                        string command = line;
                        string output;
                        try
                        {
                            output = (string)form.Invoke(new Func<string>(() => host.Execute(command)));
                        }
                        catch (Exception ex)
                        {
                            output = "error: " + (ex.InnerException ?? ex);
                        }
                        if (output.Length > 0)
                            Console.WriteLine(output);
                        Console.WriteLine("ok");
                        if (command.Trim() == "quit")
                            break;
                    }
                    if (!form.IsDisposed)
                        form.BeginInvoke(new Action(form.Close));
                }) { IsBackground = true };
                reader.Start();
            };
            Application.Run(form);
            // The stdin reader may still wait for a line; Excel is closed.
            Environment.Exit(0);
        }
    }
}
