// Stand-in for the management console's advanced list editor (Privoria.ManagementConsole.SecRMM.FormForAdvancedEditor),
// written from its callers: the ';'-separated list is edited one entry per line.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Privoria.ManagementConsole.SecRMM
{
    public class FormForAdvancedEditor : Form
    {
        public string m_stringPropertyValueAfter;
        private TextBox textBoxEntries = new TextBox { Name = "textBoxEntries", Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Location = new Point(10, 10), Size = new Size(460, 300) };

        public FormForAdvancedEditor(string stringComputerName_in, string stringPropertyName_in, string stringPropertyValue_in)
        {
            Text = stringPropertyName_in + " on " + stringComputerName_in;
            ClientSize = new Size(480, 355);
            textBoxEntries.Text = string.Join(Environment.NewLine, stringPropertyValue_in.Split(';'));
            Button buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(310, 320), DialogResult = DialogResult.OK };
            Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Location = new Point(395, 320), DialogResult = DialogResult.Cancel };
            buttonOK.Click += (sender, e) => m_stringPropertyValueAfter = CleanInputStringByDeduplicating(textBoxEntries.Text.Replace("\r", "").Replace('\n', ';'));
            Controls.AddRange(new Control[] { textBoxEntries, buttonOK, buttonCancel });
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Trims the ';'-separated entries and drops empty and repeated ones (ignoring case), keeping the first order.
        /// </summary>
        public static string CleanInputStringByDeduplicating(string stringValue_in)
        {
            return string.Join(";", stringValue_in.Split(';').Select(x => x.Trim()).Where(x => x.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
        }

        public void Finished()
        {
            Dispose();
        }
    }
}
