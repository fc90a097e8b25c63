/*
 * Reads the secRMM settings from a computer through SecRMMWMI and copies them into a list of
 * name/value pairs. The pairs follow the sorted key order of the source dictionary. The SNMP value
 * is cut down to a single line before it is stored.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace secRMMExcelWorkbook
{
    public class SecRMMProperty
    {
        private string m_stringName;
        public string Name
        {
            get { return m_stringName; }
            set { m_stringName = value; }
        }
        private string m_stringValue;
        public string Value
        {
            get { return m_stringValue; }
            set { m_stringValue = value; }
        }
    }
    public class SecRMMProperties
    {
        /// <summary>
        /// Each successful call appends to this list without clearing it first, so calling twice
        /// yields duplicate names.
        /// </summary>
        public List<SecRMMProperty> m_ListOfSecRMMProperty = new List<SecRMMProperty>(10);

        /// <summary>
        /// Returns the provider's return value, and entries are added only when it is non-zero. A
        /// connection failure without prompting surfaces as the exception thrown by SecRMMWMI.
        /// </summary>
        public uint GetSecRMMProperties(string stringSecRMMDataSourceComputerName_in, string stringSecRMMDataSourceComputerUserId_in, string stringSecRMMDataSourceComputerPassword_in, bool boolPromptForLogin_in)
        {
            uint uint32ReturnValue = 0;
            SecRMMWMI secRMMWMI = new SecRMMWMI(stringSecRMMDataSourceComputerName_in, stringSecRMMDataSourceComputerUserId_in, stringSecRMMDataSourceComputerPassword_in);
            uint32ReturnValue=secRMMWMI.GetSecRMMProperties(boolPromptForLogin_in);
            if (uint32ReturnValue !=0 )
            {
                IDictionaryEnumerator iDictionaryEnumerator = secRMMWMI.OrderedDictionaryOfProperties.GetEnumerator();
                while (iDictionaryEnumerator.MoveNext())
                {
                    SecRMMProperty property = new SecRMMProperty();

                    property.Name = ((string)iDictionaryEnumerator.Key);
                    if (property.Name == "SNMP")
                    {
                        if (((string)(iDictionaryEnumerator.Value)).Length != 0)
                        {
                            string[] stringSplitter = ((string)(iDictionaryEnumerator.Value)).Split(new string[] { "\n" }, StringSplitOptions.None);

                            // Multi-line SNMP text keeps only its third line, so "a\nb\nc\nd"
                            // gives "c". Text of three lines or fewer is kept whole. An empty SNMP
                            // value leaves Value null.
                            if (stringSplitter.Length > 3)
                            {
                                property.Value = stringSplitter[2];
                            }
                            else
                            {
                                property.Value = (string)(iDictionaryEnumerator.Value);
                            }
                        }
                    }
                    else
                    {
                        property.Value = (string)(iDictionaryEnumerator.Value);
                    }
                    m_ListOfSecRMMProperty.Add(property);
                }
            }
            return uint32ReturnValue;

        }
    }

}
