// Stand-in for the management console's user picker (COM class SelectUsersAndGroups, reached through
// secRMMMMCSnapInSelectUsersLib.Interop.dll): a plain dialog listing this machine's user accounts.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace secRMMMMCSnapInSelectUsersLib.Interop
{
    public class SelectUsersAndGroupsClass
    {
        // -1 (VARIANT_BOOL true) when the user cancelled.
        public short UserPressedCancelButton { get; private set; }
        // The chosen names, ';'-separated, and as many ';'-separated directory paths (empty: local accounts).
        public string SelectedObject { get; private set; }
        public string SelectedObjectADSPath { get; private set; }

        public void SelectUsersAndGroups(IntPtr hWnd)
        {
            using (Form form = new Form { Text = "Select Users", ClientSize = new Size(300, 330) })
            {
                ListBox listBoxUsers = new ListBox { Name = "listBoxUsers", SelectionMode = SelectionMode.MultiExtended, Location = new Point(10, 10), Size = new Size(280, 280) };
                // Names come only from the first field of each /etc/passwd line, so the list holds
                // this machine's local Unix accounts and the file must exist. The console's picker
                // does not read this file.
                listBoxUsers.Items.AddRange(File.ReadAllLines("/etc/passwd").Select(x => x.Split(':')[0]).Where(x => x.Length > 0).ToArray());
                Button buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(130, 297), DialogResult = DialogResult.OK };
                Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Location = new Point(215, 297), DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { listBoxUsers, buttonOK, buttonCancel });
                form.AcceptButton = buttonOK;
                form.CancelButton = buttonCancel;
                bool boolOK = form.ShowDialog(hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd)) == DialogResult.OK && listBoxUsers.SelectedItems.Count > 0;
                UserPressedCancelButton = (short)(boolOK ? 0 : -1);
                SelectedObject = boolOK ? string.Join(";", listBoxUsers.SelectedItems.Cast<string>()) : null;
                SelectedObjectADSPath = boolOK ? new string(';', listBoxUsers.SelectedItems.Count - 1) : null;
            }
        }
    }
}
