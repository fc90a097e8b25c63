/*
 * Defines what one parsed event record must provide: a read-only list of column values, two
 * methods that fill in the shared and the event-specific data, and Output, which renders the
 * record from a column string and a format string.
 */
using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Net.Mail;
using Microsoft.Win32;



namespace secRMMParsing
{
    public interface secRMMEventInterface
    {
        /*-----------------------------------------------------------------*/
        System.Collections.Generic.List<string> ListColumValues
        {
            get;
        }
        void AddCommonData();
        /*-----------------------------------------------------------------*/
        void AddUnCommonData();
        /*-----------------------------------------------------------------*/
        string Output(string stringColumns_in, string stringFormat_in);
    }
}
