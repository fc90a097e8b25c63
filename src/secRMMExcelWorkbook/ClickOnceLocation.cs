/*
 * Holds one process-wide string through a static read/write property; it is null until something
 * assigns it, and any value is accepted.
 */
using System;

namespace secRMMExcelWorkbook
{
    internal static class ClickOnceLocation
    {
        public static String stringClickOnceLocation
        {
            get { return m_stringClickOnceLocation; }
            set { m_stringClickOnceLocation = value; }
        }

        private static String m_stringClickOnceLocation = null;
    }
}
