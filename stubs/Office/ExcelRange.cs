// Stand-in for Excel's cells and ranges (Microsoft.Office.Interop.Excel.Range and what hangs off it): cells hold
// values, number formats, fonts, fill colours; sheets hold merge areas, hidden rows/columns and an AutoFilter.
// Like Excel, text written to a cell becomes a number when it reads as one, and a date when the cell has a date
// format (Value then gives a DateTime, Value2 the OLE number, Text the formatted text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Keeps a worksheet's cells in memory as dictionaries keyed by row and then column, with
    /// whole-row and whole-column formats as fallbacks. Range, Font and Interior read and write
    /// those dictionaries. A Range holds only its sheet and corners, so every change lands in the
    /// sheet's SheetData.
    /// </summary>
    internal enum RangeKind { Cells, Rows, Columns }

    /// <summary>One cell's content and format; also a whole row's or column's format.</summary>
    internal class Cell
    {
        internal object Value;
        internal object NumberFormat;
        internal object Color;
        internal object Bold;
        internal object FontColor;
    }

    internal class SheetData
    {
        internal readonly Dictionary<int, Dictionary<int, Cell>> m_rows = new Dictionary<int, Dictionary<int, Cell>>();
        internal readonly Dictionary<int, Cell> m_rowFormats = new Dictionary<int, Cell>();
        internal readonly Dictionary<int, Cell> m_columnFormats = new Dictionary<int, Cell>();
        internal readonly HashSet<int> m_hiddenRows = new HashSet<int>();
        internal readonly HashSet<int> m_hiddenColumns = new HashSet<int>();
        internal readonly List<int[]> m_merges = new List<int[]>(); // r1, c1, r2, c2
        internal int m_intFilterHeaderRow = 0; // 0: no AutoFilter
        internal int m_intFilterFirstColumn = 0;

        internal Cell Find(int row, int column)
        {
            Dictionary<int, Cell> cells;
            Cell cell;
            if (m_rows.TryGetValue(row, out cells) && cells.TryGetValue(column, out cell))
                return cell;
            return null;
        }

        internal Cell Get(int row, int column)
        {
            Dictionary<int, Cell> cells;
            if (!m_rows.TryGetValue(row, out cells))
                m_rows[row] = cells = new Dictionary<int, Cell>();
            Cell cell;
            if (!cells.TryGetValue(column, out cell))
                cells[column] = cell = new Cell();
            return cell;
        }

        /// <summary>A format of a cell: its own, else its column's, else its row's.</summary>
        internal object Format(int row, int column, Func<Cell, object> part)
        {
            Cell cell = Find(row, column);
            object o = cell == null ? null : part(cell);
            if (o == null && m_columnFormats.TryGetValue(column, out cell))
                o = part(cell);
            if (o == null && m_rowFormats.TryGetValue(row, out cell))
                o = part(cell);
            return o;
        }

        internal int[] MergeAt(int row, int column)
        {
            return m_merges.FirstOrDefault(m => row >= m[0] && row <= m[2] && column >= m[1] && column <= m[3]);
        }

        internal int LastUsedRow()
        {
            return m_rows.Where(r => r.Value.Values.Any(c => c.Value != null)).Select(r => r.Key).DefaultIfEmpty(0).Max();
        }
    }

    public class Range : IEnumerable
    {
        internal readonly Worksheet m_sheet;
        internal readonly int m_r1, m_c1, m_r2, m_c2;
        private readonly RangeKind m_kind;

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, RangeKind kind = RangeKind.Cells)
        {
            m_sheet = sheet;
            m_r1 = Math.Min(r1, r2); m_r2 = Math.Max(r1, r2);
            m_c1 = Math.Min(c1, c2); m_c2 = Math.Max(c1, c2);
            m_kind = kind;
        }

        private SheetData Data { get { return m_sheet.m_data; } }
        private bool IsEntireRows { get { return m_c1 == 1 && m_c2 == Limits.MaxColumn; } }
        private bool IsEntireColumns { get { return m_r1 == 1 && m_r2 == Limits.MaxRow; } }

        /// <summary>Worksheet.Range[...]: an address ("A1", "A2:Y9", "B:B") or two corners (addresses or ranges).</summary>
        public class Accessor
        {
            private readonly Worksheet m_sheet;
            internal Accessor(Worksheet sheet) { m_sheet = sheet; }

            public Range this[object Cell1] { get { return this[Cell1, null]; } }

            public Range this[object Cell1, object Cell2]
            {
                get
                {
                    Range a = ToRange(Cell1);
                    if (Cell2 == null || Cell2 == Type.Missing)
                        return a;
                    Range b = ToRange(Cell2);
                    return new Range(m_sheet, Math.Min(a.m_r1, b.m_r1), Math.Min(a.m_c1, b.m_c1), Math.Max(a.m_r2, b.m_r2), Math.Max(a.m_c2, b.m_c2));
                }
            }

            private Range ToRange(object o)
            {
                return o is Range ? (Range)o : Range.Parse(m_sheet, (string)o);
            }
        }

        internal static Range Parse(Worksheet sheet, string address)
        {
            string[] parts = address.Replace("$", "").ToUpperInvariant().Split(':');
            int[] first = ParseCell(parts[0]);
            int[] last = ParseCell(parts[parts.Length - 1]);
            return new Range(sheet, first[0] == 0 ? 1 : first[0], first[1] == 0 ? 1 : first[1],
                last[0] == 0 ? Limits.MaxRow : last[0], last[1] == 0 ? Limits.MaxColumn : last[1]);
        }

        // "B7" gives {7, 2}; a column alone gives row 0, a row alone column 0.
        private static int[] ParseCell(string s)
        {
            int column = 0, i = 0;
            for (; i < s.Length && char.IsLetter(s[i]); i++)
                column = column * 26 + (s[i] - 'A' + 1);
            int row = i < s.Length ? int.Parse(s.Substring(i), CultureInfo.InvariantCulture) : 0;
            if (row == 0 && column == 0)
                throw new COMException("Bad range address: " + s);
            return new int[] { row, column };
        }

        internal static string ColumnLetter(int column)
        {
            string s = "";
            for (; column > 0; column = (column - 1) / 26)
                s = (char)('A' + (column - 1) % 26) + s;
            return s;
        }

        public string Address
        {
            get
            {
                Func<int, int, string> corner = (r, c) => IsEntireColumns ? "$" + ColumnLetter(c) : IsEntireRows ? "$" + r : "$" + ColumnLetter(c) + "$" + r;
                string a = corner(m_r1, m_c1), b = corner(m_r2, m_c2);
                return a == b && !IsEntireColumns && !IsEntireRows ? a : a + ":" + b;
            }
        }

        public Worksheet Worksheet { get { return m_sheet; } }
        public int Row { get { return m_r1; } }
        public Range Cells { get { return new Range(m_sheet, m_r1, m_c1, m_r2, m_c2, RangeKind.Cells); } }
        public Range Rows { get { return new Range(m_sheet, m_r1, m_c1, m_r2, m_c2, RangeKind.Rows); } }
        public Range Columns { get { return new Range(m_sheet, m_r1, m_c1, m_r2, m_c2, RangeKind.Columns); } }
        public Range EntireRow { get { return new Range(m_sheet, m_r1, 1, m_r2, Limits.MaxColumn); } }
        public Range EntireColumn { get { return new Range(m_sheet, 1, m_c1, Limits.MaxRow, m_c2); } }

        public int Count
        {
            get
            {
                if (m_kind == RangeKind.Rows) return m_r2 - m_r1 + 1;
                if (m_kind == RangeKind.Columns) return m_c2 - m_c1 + 1;
                return (int)Math.Min(int.MaxValue, (long)(m_r2 - m_r1 + 1) * (m_c2 - m_c1 + 1));
            }
        }

        /// <summary>The cell at (row, column) counted from this range's top left corner.</summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return CellAt(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)); }
            set { CellAt(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)).Value = value; }
        }

        /// <summary>The n-th cell (row by row), row or column, as the range is Cells, Rows or Columns; or an address.</summary>
        public dynamic this[object Index]
        {
            get
            {
                if (Index is string)
                    return Parse(m_sheet, (string)Index);
                int n = Convert.ToInt32(Index);
                if (m_kind == RangeKind.Rows)
                    return new Range(m_sheet, m_r1 + n - 1, m_c1, m_r1 + n - 1, m_c2);
                if (m_kind == RangeKind.Columns)
                    return new Range(m_sheet, m_r1, m_c1 + n - 1, m_r2, m_c1 + n - 1);
                int width = m_c2 - m_c1 + 1;
                return CellAt((n - 1) / width + 1, (n - 1) % width + 1);
            }
        }

        private Range CellAt(int row, int column)
        {
            return new Range(m_sheet, m_r1 + row - 1, m_c1 + column - 1, m_r1 + row - 1, m_c1 + column - 1);
        }

        /// <summary>Lazily, cell by cell row by row (or row by row, column by column for Rows and Columns).</summary>
        public IEnumerator GetEnumerator()
        {
            int n = Count;
            for (int i = 1; i <= n; i++)
                yield return this[i];
        }

        // ---- values ----

        public dynamic Value
        {
            get { return ReadValue(true); }
            set { WriteValue(value); }
        }

        public dynamic Value2
        {
            get { return ReadValue(false); }
            set { WriteValue(value); }
        }

        /// <summary>
        /// RangeValueDataType is ignored here, while in Excel other values of it give other output.
        /// </summary>
        public dynamic get_Value(object RangeValueDataType = null)
        {
            return ReadValue(true);
        }

        public dynamic Text
        {
            get
            {
                Cell cell = Data.Find(m_r1, m_c1);
                return FormatText(cell == null ? null : cell.Value, NumberFormatAt(m_r1, m_c1));
            }
        }

        /// <summary>
        /// Only the top left cell is read, while Excel returns a two-dimensional array for a range
        /// of several cells.
        /// </summary>
        private object ReadValue(bool dates)
        {
            Cell cell = Data.Find(m_r1, m_c1);
            object o = cell == null ? null : cell.Value;
            if (dates && o is double && IsDateFormat(NumberFormatAt(m_r1, m_c1)))
                return DateTime.FromOADate((double)o);
            return o;
        }

        // A one-dimensional array spreads along the first row; anything else goes to every cell (of a merge
        // area only to its top left cell).
        private void WriteValue(object value)
        {
            // This stub writes a one-dimensional array along the first row, whatever the range's
            // width, while Excel fills every row of the range and stops at its width. A
            // two-dimensional array is stored whole in each cell here, while Excel spreads it over
            // the range.
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                int i = 0;
                foreach (object o in array)
                    SetCell(m_r1, m_c1 + i++, o);
                return;
            }
            for (int r = m_r1; r <= m_r2; r++)
                for (int c = m_c1; c <= m_c2; c++)
                {
                    int[] merge = Data.MergeAt(r, c);
                    if (merge == null || (merge[0] == r && merge[1] == c))
                        SetCell(r, c, value);
                }
        }

        private void SetCell(int row, int column, object value)
        {
            string format = NumberFormatAt(row, column);
            double d;
            DateTime dt;
            if (value is string)
            {
                string s = (string)value;
                if (s.Length == 0)
                    value = null;
                else if (format == "@")
                    value = s;
                else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsInfinity(d) && !double.IsNaN(d))
                    value = d;
                else if (IsDateFormat(format) && DateTime.TryParse(s, out dt))
                    value = dt.ToOADate();
            }
            else if (value is DateTime)
            {
                value = ((DateTime)value).ToOADate();
                if (format == "General")
                    Data.Get(row, column).NumberFormat = "m/d/yyyy h:mm";
            }
            else if (value is Enum || (value is IConvertible && !(value is bool) && !(value is char)))
                value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            Data.Get(row, column).Value = value;
        }

        // ---- formats ----

        private string NumberFormatAt(int row, int column)
        {
            return (string)Data.Format(row, column, c => c.NumberFormat) ?? "General";
        }

        /// <summary>Sets a format part on every cell, or on whole rows/columns for entire rows/columns.</summary>
        internal void SetFormat(Action<Cell> set)
        {
            SheetData data = Data;
            if (IsEntireRows || IsEntireColumns)
            {
                if (IsEntireRows)
                    for (int r = m_r1; r <= m_r2; r++)
                        set(data.m_rowFormats.ContainsKey(r) ? data.m_rowFormats[r] : (data.m_rowFormats[r] = new Cell()));
                else
                    for (int c = m_c1; c <= m_c2; c++)
                        set(data.m_columnFormats.ContainsKey(c) ? data.m_columnFormats[c] : (data.m_columnFormats[c] = new Cell()));
                foreach (KeyValuePair<int, Dictionary<int, Cell>> row in data.m_rows.Where(r => r.Key >= m_r1 && r.Key <= m_r2))
                    foreach (Cell cell in row.Value.Where(c => c.Key >= m_c1 && c.Key <= m_c2).Select(c => c.Value))
                        set(cell);
                return;
            }
            for (int r = m_r1; r <= m_r2; r++)
                for (int c = m_c1; c <= m_c2; c++)
                    set(data.Get(r, c));
        }

        internal object FormatOf(Func<Cell, object> part)
        {
            return Data.Format(m_r1, m_c1, part);
        }

        public dynamic NumberFormat
        {
            get { return NumberFormatAt(m_r1, m_c1); }
            set { string s = (string)value; SetFormat(c => c.NumberFormat = s); }
        }

        public Font Font { get { return new Font(this); } }
        public Interior Interior { get { return new Interior(this); } }
        /// <summary>
        /// These three properties are kept only on this Range object, not in the sheet, so another
        /// Range for the same cells reads null. In Excel they change the cells, rows or columns
        /// themselves.
        /// </summary>
        public dynamic HorizontalAlignment { get; set; }
        public dynamic VerticalAlignment { get; set; }
        public dynamic RowHeight { get; set; }

        /// <summary>
        /// Does nothing in this stub, while Excel resizes the columns or rows to fit their
        /// contents.
        /// </summary>
        public dynamic AutoFit() { return true; }
        public dynamic Select() { m_sheet.Selection = this; return true; }

        /// <summary>Clears contents and formats, merge areas included.</summary>
        public dynamic Clear()
        {
            foreach (Dictionary<int, Cell> row in Data.m_rows.Where(r => r.Key >= m_r1 && r.Key <= m_r2).Select(r => r.Value))
                foreach (int c in row.Keys.Where(c => c >= m_c1 && c <= m_c2).ToList())
                    row.Remove(c);
            UnMerge();
            return true;
        }

        // ---- merge areas ----

        public void Merge(object Across = null)
        {
            // Across is ignored, so the whole range becomes one merge area, while Excel with
            // Across true merges each row on its own.
            UnMerge();
            for (int r = m_r1; r <= m_r2; r++)
                for (int c = m_c1; c <= m_c2; c++)
                    if ((r != m_r1 || c != m_c1) && Data.Find(r, c) != null)
                        Data.Find(r, c).Value = null;
            Data.m_merges.Add(new int[] { m_r1, m_c1, m_r2, m_c2 });
        }

        public void UnMerge()
        {
            Data.m_merges.RemoveAll(m => m[0] <= m_r2 && m[2] >= m_r1 && m[1] <= m_c2 && m[3] >= m_c1);
        }

        public dynamic MergeCells
        {
            get
            {
                int[] m = Data.MergeAt(m_r1, m_c1);
                return m != null && m_r2 <= m[2] && m_c2 <= m[3];
            }
        }

        public Range MergeArea
        {
            get
            {
                int[] m = Data.MergeAt(m_r1, m_c1);
                return m == null ? new Range(m_sheet, m_r1, m_c1, m_r1, m_c1) : new Range(m_sheet, m[0], m[1], m[2], m[3]);
            }
        }

        // ---- hidden rows and columns ----

        /// <summary>Only on entire rows or columns, as in Excel.</summary>
        public dynamic Hidden
        {
            get
            {
                if (IsEntireRows)
                    return Enumerable.Range(m_r1, m_r2 - m_r1 + 1).All(r => Data.m_hiddenRows.Contains(r));
                if (IsEntireColumns)
                    return Enumerable.Range(m_c1, m_c2 - m_c1 + 1).All(c => Data.m_hiddenColumns.Contains(c));
                throw new COMException("Unable to get the Hidden property of the Range class");
            }
            set
            {
                bool hide = (bool)value;
                if (!IsEntireRows && !IsEntireColumns)
                    throw new COMException("Unable to set the Hidden property of the Range class");
                HashSet<int> set = IsEntireRows ? Data.m_hiddenRows : Data.m_hiddenColumns;
                int from = IsEntireRows ? m_r1 : m_c1, to = IsEntireRows ? m_r2 : m_c2;
                for (int i = from; i <= to; i++)
                    if (hide) set.Add(i); else set.Remove(i);
            }
        }

        // ---- filter and sort ----

        /// <summary>
        /// Filters the rows under the header row by the values of column Field. The header row is this range's
        /// first row, or the sheet's AutoFilter header when this is one cell and a filter is on. Criteria1
        /// Type.Missing shows every row again.
        /// </summary>
        public dynamic AutoFilter(object Field = null, object Criteria1 = null, XlAutoFilterOperator Operator = XlAutoFilterOperator.xlAnd,
            object Criteria2 = null, object VisibleDropDown = null)
        {
            SheetData data = Data;
            // Operator, Criteria2 and VisibleDropDown are ignored, and criteria match a cell's
            // text exactly, without Excel's wildcards or comparisons such as ">5". A call with no
            // arguments shows every row and keeps the filter on, while Excel turns the AutoFilter
            // off.
            if (data.m_intFilterHeaderRow == 0 || m_r1 != m_r2 || m_c1 != m_c2)
            {
                data.m_intFilterHeaderRow = m_r1;
                data.m_intFilterFirstColumn = m_c1;
            }
            int column = data.m_intFilterFirstColumn + Convert.ToInt32(Field) - 1;
            List<string> criteria = null;
            if (Criteria1 is string)
                criteria = new List<string> { ((string)Criteria1).TrimStart('=') };
            else if (Criteria1 is Array)
                criteria = ((Array)Criteria1).Cast<object>().Select(o => Convert.ToString(o)).ToList();
            int last = data.LastUsedRow();
            for (int r = data.m_intFilterHeaderRow + 1; r <= last; r++)
            {
                string text = new Range(m_sheet, r, column, r, column).Text;
                if (criteria == null || criteria.Any(s => string.Equals(s, text, StringComparison.CurrentCultureIgnoreCase)))
                    data.m_hiddenRows.Remove(r);
                else
                    data.m_hiddenRows.Add(r);
            }
            return true;
        }

        /// <summary>Sorts this range's rows by the column of Key1, ascending: numbers, then text, then logicals, blanks last.</summary>
        public dynamic Sort(object Key1 = null, XlSortOrder Order1 = XlSortOrder.xlAscending, object Key2 = null, object Type = null,
            XlSortOrder Order2 = XlSortOrder.xlAscending, object Key3 = null, XlSortOrder Order3 = XlSortOrder.xlAscending,
            XlYesNoGuess Header = XlYesNoGuess.xlNo, object OrderCustom = null, object MatchCase = null,
            XlSortOrientation Orientation = XlSortOrientation.xlSortRows, XlSortMethod SortMethod = XlSortMethod.xlPinYin,
            XlSortDataOption DataOption1 = XlSortDataOption.xlSortNormal, XlSortDataOption DataOption2 = XlSortDataOption.xlSortNormal,
            XlSortDataOption DataOption3 = XlSortDataOption.xlSortNormal)
        {
            SheetData data = Data;
            // Only Key1, Order1 and Header are used, and xlGuess counts as no header. Excel sorts
            // by up to three keys, honours the other arguments and guesses whether there is a
            // header row.
            int keyColumn = ((Range)Key1).m_c1;
            int first = Header == XlYesNoGuess.xlYes ? m_r1 + 1 : m_r1;
            List<Dictionary<int, Cell>> rows = new List<Dictionary<int, Cell>>();
            for (int r = first; r <= m_r2; r++)
            {
                Dictionary<int, Cell> taken = new Dictionary<int, Cell>();
                Dictionary<int, Cell> cells;
                if (data.m_rows.TryGetValue(r, out cells))
                    foreach (int c in cells.Keys.Where(c => c >= m_c1 && c <= m_c2).ToList())
                    {
                        taken[c] = cells[c];
                        cells.Remove(c);
                    }
                rows.Add(taken);
            }
            Func<Dictionary<int, Cell>, object> key = d => d.ContainsKey(keyColumn) ? d[keyColumn].Value : null;
            List<Dictionary<int, Cell>> sorted = Order1 == XlSortOrder.xlDescending
                ? rows.OrderByDescending(key, Comparer<object>.Create(CompareValues)).ToList()
                : rows.OrderBy(key, Comparer<object>.Create(CompareValues)).ToList();
            for (int i = 0; i < sorted.Count; i++)
                foreach (KeyValuePair<int, Cell> cell in sorted[i])
                {
                    if (!data.m_rows.ContainsKey(first + i))
                        data.m_rows[first + i] = new Dictionary<int, Cell>();
                    data.m_rows[first + i][cell.Key] = cell.Value;
                }
            return true;
        }

        private static int Rank(object o)
        {
            return o is double ? 0 : o is string ? 1 : o is bool ? 2 : 3;
        }

        private static int CompareValues(object a, object b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            if (ra == 0) return ((double)a).CompareTo((double)b);
            if (ra == 1) return string.Compare((string)a, (string)b, StringComparison.CurrentCultureIgnoreCase);
            if (ra == 2) return ((bool)a).CompareTo((bool)b);
            return 0;
        }

        // ---- number formats ----

        // The format's first section without [colour]/[condition] parts, quoted text and escapes.
        private static string Bare(string format)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                char ch = format[i];
                if (ch == ';') break;
                if (ch == '[') { i = format.IndexOf(']', i); if (i < 0) break; continue; }
                if (ch == '"') { i = format.IndexOf('"', i + 1); if (i < 0) break; continue; }
                if (ch == '\\') { i++; continue; }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        internal static bool IsDateFormat(string format)
        {
            if (format == "General" || format == "@")
                return false;
            return Bare(format).ToLowerInvariant().IndexOfAny("ymdhs".ToCharArray()) >= 0;
        }

        internal static string FormatText(object value, string format)
        {
            if (value == null)
                return "";
            if (value is bool)
                return (bool)value ? "TRUE" : "FALSE";
            if (!(value is double))
                return Convert.ToString(value);
            double d = (double)value;
            if (IsDateFormat(format))
                return DateTime.FromOADate(d).ToString(ToDotNetDateFormat(format));
            string section = Bare(format);
            if (format == "General" || format == "@" || section.Trim().Length == 0)
                return d.ToString(CultureInfo.CurrentCulture);
            return d.ToString(section, CultureInfo.CurrentCulture);
        }

        // Excel date codes to .NET's: m is minutes after h or before s, else month; h is 12-hour with AM/PM.
        private static string ToDotNetDateFormat(string format)
        {
            string s = format.Split(';')[0];
            bool ampm = s.ToUpperInvariant().Contains("AM/PM");
            StringBuilder sb = new StringBuilder();
            char last = ' ';
            for (int i = 0; i < s.Length;)
            {
                if (string.Compare(s, i, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0) { sb.Append("tt"); i += 5; continue; }
                char ch = char.ToLowerInvariant(s[i]);
                if (ch == '[') { int j = s.IndexOf(']', i); i = j < 0 ? s.Length : j + 1; continue; }
                if (ch == '"') { int j = s.IndexOf('"', i + 1); if (j < 0) j = s.Length - 1; sb.Append('\'').Append(s, i + 1, j - i - 1).Append('\''); i = j + 1; continue; }
                if (ch == '\\' && i + 1 < s.Length) { sb.Append('\\').Append(s[i + 1]); i += 2; continue; }
                if ("ymdhs".IndexOf(ch) < 0) { sb.Append(char.IsLetter(ch) ? "\\" + s[i] : s[i].ToString()); i++; continue; }
                int n = 1;
                while (i + n < s.Length && char.ToLowerInvariant(s[i + n]) == ch) n++;
                if (ch == 'm')
                {
                    int k = i + n;
                    while (k < s.Length && !char.IsLetter(s[k])) k++;
                    bool minutes = last == 'h' || (k < s.Length && char.ToLowerInvariant(s[k]) == 's');
                    sb.Append(new string(minutes ? 'm' : 'M', Math.Min(n, minutes ? 2 : 4)));
                }
                else if (ch == 'y') sb.Append(n <= 2 ? "yy" : "yyyy");
                else if (ch == 'h') sb.Append(new string(ampm ? 'h' : 'H', Math.Min(n, 2)));
                else sb.Append(new string(ch, Math.Min(n, ch == 'd' ? 4 : 2)));
                last = ch;
                i += n;
            }
            return sb.ToString();
        }
    }

    public class Font
    {
        private readonly Range m_range;
        internal Font(Range range) { m_range = range; }

        public dynamic Bold
        {
            get { return m_range.FormatOf(c => c.Bold) ?? false; }
            set { object v = value; m_range.SetFormat(c => c.Bold = v); }
        }

        public dynamic Color
        {
            get { return m_range.FormatOf(c => c.FontColor) ?? 0.0; }
            set { object v = Convert.ToDouble(value); m_range.SetFormat(c => c.FontColor = v); }
        }
    }

    /// <summary>The fill. Color reads back as a number; no fill reads as white, as in Excel.</summary>
    public class Interior
    {
        private readonly Range m_range;
        internal Interior(Range range)
        {
            m_range = range;
            // Pattern and Gradient live on this Interior object only, and Range.Interior makes a
            // new one on every read, so values set through it do not read back. In Excel they
            // belong to the cells.
            Gradient = new LinearGradient();
        }

        public dynamic Color
        {
            get { return m_range.FormatOf(c => c.Color) ?? (double)XlRgbColor.rgbWhite; }
            set { object v = Convert.ToDouble(value); m_range.SetFormat(c => c.Color = v); }
        }

        public dynamic Pattern { get; set; }
        public dynamic Gradient { get; private set; }
    }

    public class LinearGradient
    {
        public LinearGradient() { ColorStops = new ColorStops(); }
        public double Degree { get; set; }
        public ColorStops ColorStops { get; private set; }
    }

    public class ColorStops : IEnumerable
    {
        private readonly List<ColorStop> m_list = new List<ColorStop>();
        public int Count { get { return m_list.Count; } }
        public void Clear() { m_list.Clear(); }

        public ColorStop Add(double Position)
        {
            ColorStop stop = new ColorStop { Position = Position };
            m_list.Add(stop);
            return stop;
        }

        public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
    }

    public class ColorStop
    {
        public double Position { get; set; }
        public dynamic Color { get; set; }
        public int ThemeColor { get; set; }
    }
}
