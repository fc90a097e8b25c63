/*
 * Setting any of the five backed properties stores the value and raises PropertyChanged with that
 * property's name, so a view bound to it redraws; the auto-properties below them change without
 * notice. The chart type, counts, wait handle and occurrence map are plain state that other code
 * fills in and reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Microsoft.Office.Interop.Excel;

namespace secRMMExcelWorkbook
{
    /// <summary>
    /// One chart the user can pick in WindowControlCharts: its name, type and selection, the
    /// progress shown in the grid, and the counted occurrences GetCharts2 draws on the Charts sheet.
    /// </summary>
    public class Chart : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool _m_boolSelected = false;
        string _m_stringName = null;
        string _m_stringProgress = null;
        int _m_intPercentageComplete = 0;
        int _m_intProgressHeight = 0;

        /// <summary>
        /// Fields are written directly here, so building a Chart raises no PropertyChanged.
        /// </summary>
        public Chart(bool boolSelected_in, string stringName_in, XlChartType XlChartType_in)
        {
            _m_boolSelected = boolSelected_in;
            _m_stringName = stringName_in;
            m_XlChartType = XlChartType_in;
        }

        public bool m_boolSelected
        {
            get { return _m_boolSelected; }
            // The string passed must match the property name exactly, or a binding on this
            // property will not refresh.
            set { _m_boolSelected = value; OnPropertyChanged("m_boolSelected"); }
        }

        public string m_stringName
        {
            get { return _m_stringName; }
            set { _m_stringName = value; OnPropertyChanged("m_stringName"); }
        }

        public string m_stringProgress
        {
            get { return _m_stringProgress; }
            set { _m_stringProgress = value; OnPropertyChanged("m_stringProgress"); }
        }

        public int m_intPercentageComplete
        {
            get { return _m_intPercentageComplete; }
            set { _m_intPercentageComplete = value; OnPropertyChanged("m_intPercentageComplete"); }
        }

        // 0 keeps the progress bar hidden until the first row is counted.
        public int m_intProgressHeight
        {
            get { return _m_intProgressHeight; }
            set { _m_intProgressHeight = value; OnPropertyChanged("m_intProgressHeight"); }
        }

        /// <summary>
        /// Changing this, or any auto-property below, raises no PropertyChanged.
        /// </summary>
        public XlChartType m_XlChartType { get; set; }

        public int m_intProgress { get; set; }

        public int m_intExcelRowsToProcessTotal { get; set; }

        /// <summary>
        /// This is null until a caller assigns it, because nothing in this class creates one.
        /// </summary>
        public ManualResetEventSlim m_ManualResetEventSlim { get; set; }

        /// <summary>
        /// The default string comparer orders the keys, so they enumerate by text: "10" comes
        /// before "9".
        /// </summary>
        public SortedDictionary<string, int> m_OrderedDictionaryOfOccurrances { get; set; }

        private void OnPropertyChanged(string stringPropertyName_in)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(stringPropertyName_in));
            }
        }
    }
}
