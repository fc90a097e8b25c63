// Stand-in for the configuration-manager admin-console SDK (namespace Microsoft.ConfigurationManagement.ManagementProvider):
// only the members secRMMCore.GetSCCMStatusMessages uses.
using System;
using System.Collections;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>Named values passed to a connection; the stand-in keeps none.</summary>
    public class SmsNamedValuesDictionary
    {
    }

    /// <summary>A connection or query to the site server failed.</summary>
    public class SmsException : Exception
    {
        public SmsException(string stringMessage_in) : base(stringMessage_in)
        {
        }
    }

    /// <summary>A query result: enumerates its rows; a row gives each joined class by its alias, whose ObjectValue is the class's object.</summary>
    public interface IResultObject : IEnumerable, IDisposable
    {
        IResultObject this[string stringAlias_in] { get; }
        object ObjectValue { get; }
    }
}
