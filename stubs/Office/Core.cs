// Stand-in for Office's shared library (Microsoft.Office.Core): the Office file dialog, here a real WinForms
// OpenFileDialog underneath, and the ribbon UI interface.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
    public enum MsoFileDialogType
    {
        msoFileDialogOpen = 1,
        msoFileDialogSaveAs,
        msoFileDialogFilePicker,
        msoFileDialogFolderPicker
    }

    public interface IRibbonUI
    {
        void ActivateTabMso(string ControlID);
    }

    public class FileDialog
    {
        public FileDialog(MsoFileDialogType type)
        {
            DialogType = type;
            Filters = new FileDialogFilters();
            SelectedItems = new FileDialogSelectedItems();
            FilterIndex = 1;
        }

        public MsoFileDialogType DialogType { get; private set; }
        public string InitialFileName { get; set; }
        public FileDialogFilters Filters { get; private set; }
        public int FilterIndex { get; set; }
        public bool AllowMultiSelect { get; set; }
        public FileDialogSelectedItems SelectedItems { get; private set; }

        /// <summary>-1 when the user picks files, 0 on cancel.</summary>
        public int Show()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = string.Join("|", Filters.m_list.Select(f => f.Description + "|" + f.Extensions));
                dialog.FilterIndex = FilterIndex;
                dialog.Multiselect = AllowMultiSelect;
                if (!string.IsNullOrEmpty(InitialFileName))
                {
                    if (Directory.Exists(InitialFileName))
                        dialog.InitialDirectory = InitialFileName;
                    else if (Directory.Exists(Path.GetDirectoryName(InitialFileName) ?? ""))
                        dialog.FileName = InitialFileName;
                }
                SelectedItems.m_list.Clear();
                if (dialog.ShowDialog() != DialogResult.OK)
                    return 0;
                SelectedItems.m_list.AddRange(dialog.FileNames);
                return -1;
            }
        }
    }

    public class FileDialogFilter
    {
        public string Description { get; internal set; }
        public string Extensions { get; internal set; }
    }

    public class FileDialogFilters
    {
        internal readonly List<FileDialogFilter> m_list = new List<FileDialogFilter>();

        public void Clear() { m_list.Clear(); }

        public FileDialogFilter Add(string Description, string Extensions, object Position = null)
        {
            FileDialogFilter filter = new FileDialogFilter { Description = Description, Extensions = Extensions };
            m_list.Add(filter);
            return filter;
        }
    }

    public class FileDialogSelectedItems : IEnumerable
    {
        internal readonly List<string> m_list = new List<string>();

        public int Count { get { return m_list.Count; } }
        public string Item(int Index) { return m_list[Index - 1]; }
        public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
    }
}
