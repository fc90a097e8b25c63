// Stand-in for the agent's admin programs secRMMSafeCopyApprover.exe and secRMMDeviceTracker.exe (one program under
// both names): it shows which program was started and with which arguments.
using System;
using System.IO;
using System.Windows.Forms;

static class Program
{
    static void Main(string[] args)
    {
        string stringText = Path.GetFileName(Environment.GetCommandLineArgs()[0]) + " started with: " + string.Join(" ", args);
        Console.WriteLine(stringText);
        MessageBox.Show(stringText, Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]));
    }
}
