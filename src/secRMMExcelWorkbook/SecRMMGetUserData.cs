/*
 * Lets a user pick Windows users or groups in a selection dialog loaded by reflection from an
 * interop assembly, and turns the picks into a semicolon-separated list of account names.
 * buttonDialogHelper_Click_AllowedUsers finds the assembly folder, shows the dialog and records
 * whether it was cancelled in boolUserPressedCancelButton. It then hands the returned names and
 * directory paths to ParseUsers. ParseUsers resolves each entry through ParseUserByPath when a
 * directory path is present, and otherwise rewrites the plain name. GetUserSID is a separate
 * lookup from account name to SID string.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.DirectoryServices;
using System.Diagnostics;

namespace secRMMExcelWorkbook
{
    class SecRMMGetUserData
    {
        /// <summary>
        /// Set by each dialog call from the dialog's own cancel flag. Callers read it to tell a
        /// cancel apart from other outcomes, since both cancel and error return a null string.
        /// </summary>
        private bool m_boolUserPressedCancelButton;
        public bool boolUserPressedCancelButton 
        { 
            get { return m_boolUserPressedCancelButton; } 
            set { m_boolUserPressedCancelButton = value; } 
        }

        public string GetUserSID(string stringUserId_in)
        {
            string stringReturn = null;
            try
            {
                System.Security.Principal.NTAccount account = new System.Security.Principal.NTAccount(stringUserId_in);
                System.Security.Principal.SecurityIdentifier sid = (System.Security.Principal.SecurityIdentifier)account.Translate(typeof(System.Security.Principal.SecurityIdentifier));
                stringReturn = sid.ToString();
            }
            catch (Exception exception)
            {
                string stringMessage = exception.Message;
            }
            return stringReturn;

        }

        /// <summary>
        /// Loads the selection dialog class from the interop DLL, creates it with its parameterless
        /// constructor and shows it parented to this process's main window. It then reads back the
        /// cancel flag, the chosen names and their directory paths. It returns the ParseUsers
        /// result, or null on cancel, when no names come back, or on any error, which is shown in a
        /// message box.
        /// </summary>
        public string buttonDialogHelper_Click_AllowedUsers(bool boolUserCanOnlySelectOneUser_in, string stringCurrentSecRMMDataSourceComputerName_in)
        {
            string stringReturn = null;
            Assembly assembly = null;
            object ReturnValue = null;
            MethodInfo methodInfo = null;
            MethodInfo methodInfoPropertyGetter = null;
            PropertyInfo propertyInfo = null;
            ConstructorInfo constructorInfo = null;
            object objClass = null;
            Type type = null;

            try
            {
                // Get install path
                string stringAssemblyPath = null;
                try
                {
                    // Registry key whose ApplicationBase value names the folder that holds the
                    // interop assembly.
                    string stringRegistryWindowsSecRMMMMCPath = @"SOFTWARE\Microsoft\MMC\SnapIns\FX:{4bbd4ebc-d808-4efc-b0a6-83c62e4ac931}";
                    string stringRegistryWindowsSecRMMMMCValueName = @"ApplicationBase";

                    // The local machine's hive.
                    Microsoft.Win32.RegistryKey registryKeyLocalMachine = Microsoft.Win32.Registry.LocalMachine;
                    // OpenSubKey returns null when the key is missing, so GetValue then throws.
                    // The catch below swallows that and leaves the path null, which triggers the
                    // fallback.
                    using (Microsoft.Win32.RegistryKey registryKeySecRMMMMC = registryKeyLocalMachine.OpenSubKey(stringRegistryWindowsSecRMMMMCPath))
                    {
                        stringAssemblyPath = (string)registryKeySecRMMMMC.GetValue(stringRegistryWindowsSecRMMMMCValueName);
                    }
                }
                catch (Exception exception)
                {
                    string stringMessage = exception.Message;
                }

                if (stringAssemblyPath == null)
                {
                    // Fallback: the folder of the running assembly is used instead.
                    string stringLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    stringAssemblyPath = System.IO.Path.GetDirectoryName(stringLocation);
                }

                // LoadFrom throws if the DLL is not in that folder. The outer catch then shows the
                // message and the method returns null.
                assembly = Assembly.LoadFrom(stringAssemblyPath + @"\" + @"secRMMMMCSnapInSelectUsersLib.Interop.dll");
                type = assembly.GetType("secRMMMMCSnapInSelectUsersLib.Interop.SelectUsersAndGroupsClass");
                constructorInfo = type.GetConstructor(Type.EmptyTypes);
                objClass = constructorInfo.Invoke(null);

                // The host's main window handle is passed so the dialog has an owner window.
                IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
                object[] aobjParams = new object[1];
                aobjParams[0] = hWnd;
                methodInfo = type.GetMethod("SelectUsersAndGroups");
                ReturnValue = methodInfo.Invoke(objClass, aobjParams);

                propertyInfo = type.GetProperty("UserPressedCancelButton");
                methodInfoPropertyGetter = propertyInfo.GetGetMethod();
                ReturnValue = methodInfoPropertyGetter.Invoke(objClass, null);
                // The property comes back as a boxed short in COM boolean style, where -1 means
                // true. Unboxing it as short needs that exact type; otherwise the cast throws into
                // the outer catch.
                short shortUserPressedCancelButton = (short)ReturnValue;
                boolUserPressedCancelButton = (shortUserPressedCancelButton == -1 ? true : false);
                if (!boolUserPressedCancelButton)
                {
                    // Selected Object
                    propertyInfo = type.GetProperty("SelectedObject");
                    methodInfoPropertyGetter = propertyInfo.GetGetMethod();
                    ReturnValue = methodInfoPropertyGetter.Invoke(objClass, null);
                    string stringReturnedUsers = (string)ReturnValue;

                    // SelectedObjectADSPath
                    propertyInfo = type.GetProperty("SelectedObjectADSPath");
                    methodInfoPropertyGetter = propertyInfo.GetGetMethod();
                    ReturnValue = methodInfoPropertyGetter.Invoke(objClass, null);
                    string stringReturnedUserLDAPPaths = (string)ReturnValue;

                    // When the dialog returns no names the result stays null.
                    if (stringReturnedUsers != null)
                    {
                        stringReturn = ParseUsers(stringReturnedUsers, stringReturnedUserLDAPPaths, boolUserCanOnlySelectOneUser_in, stringCurrentSecRMMDataSourceComputerName_in);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }

            finally
            {
                // Only drops local references; an assembly loaded this way stays loaded in the
                // process.
                methodInfo = null;
                methodInfoPropertyGetter = null;
                constructorInfo = null;
                objClass = null;
                type = null;

            }

            return stringReturn;
        }

        /// <summary>
        /// Splits both strings on ';' and pairs the i-th name with the i-th path, so the path
        /// string needs an entry for each name position. Each entry becomes one account:
        /// DOMAIN\name from the path when that resolves, else the name rewritten below. Example:
        /// names "jane@corp;bob;DOM\amy", paths ";;" and computer PC1 give "jane;PC1\bob;DOM\amy".
        /// </summary>
        private string ParseUsers(string stringReturnedUsers_in, string stringReturnedUserLDAPPaths_in, bool boolUserCanOnlySelectOneUser_in, string stringCurrentSecRMMDataSourceComputerName_in)
        {
            StringBuilder stringBuilderConfigStringData = new StringBuilder();

            string[] stringSplitterUsers = stringReturnedUsers_in.Split(new char[] { ';' });
            string[] stringSplitterLDAPPaths = stringReturnedUserLDAPPaths_in.Split(new char[] { ';' });

            // In single-user mode a multi-pick only warns. The break at the end of the loop keeps
            // just the first entry.
            if ((boolUserCanOnlySelectOneUser_in) && (stringSplitterUsers.Length > 1))
            {
                MessageBox.Show("Only one user can be selected.\nUsing first user you specified.");
            }
            for (int intLoopCounter = 0; intLoopCounter < stringSplitterUsers.Length; intLoopCounter++)
            {
                string stringUser = stringSplitterUsers[intLoopCounter].Trim();
                string stringLDAPPath = stringSplitterLDAPPaths[intLoopCounter].Trim();
                bool boolAppendedUserBySid = false;

                // The separator goes before every appended entry except the first; an empty entry
                // adds none.
                if (stringBuilderConfigStringData.Length != 0 && (stringUser.Length > 0 || stringLDAPPath.Length > 0))
                {
                    stringBuilderConfigStringData.Append(";");
                }

                // Try to set by sid

                if (stringLDAPPath.Length > 0)
                {
                    // Null here falls through to the name handling below. That happens when the
                    // lookup fails, the path is of the SID binding form, or no user object is
                    // found.
                    string stringAccountName = ParseUserByPath(stringLDAPPath);
                    if (stringAccountName != null)
                    {
                        stringBuilderConfigStringData.Append(stringAccountName);

                        boolAppendedUserBySid = true;
                    }
                }
                if ((stringUser.Length > 0) && (!boolAppendedUserBySid))
                {
                    // "jane@corp" keeps only "jane"; an '@' in the first position is not treated as
                    // a domain separator.
                    int intIndexOfAt = stringUser.IndexOf("@");

                    if (intIndexOfAt > 0)
                    {
                        // User name without @ domain
                        stringBuilderConfigStringData.Append(stringUser.Substring(0, intIndexOfAt));
                    }
                    else
                    {
                        // Names that contain a backslash already carry a domain or computer and
                        // are appended unchanged.
                        int intIndexOfBackSlash = stringUser.IndexOf(@"\");

                        if (intIndexOfBackSlash == -1)
                        {
                            // No at and no back slash 
                            // Since user must be local, prepend machine name to name
                            if (stringCurrentSecRMMDataSourceComputerName_in == null)
                            {
                                stringBuilderConfigStringData.Append(System.Environment.MachineName);
                            }
                            else
                            {
                                stringBuilderConfigStringData.Append(stringCurrentSecRMMDataSourceComputerName_in);
                            }

                            stringBuilderConfigStringData.Append(@"\");
                        }

                        // net user does not seem to support @ notation, only \.
                        stringBuilderConfigStringData.Append(stringUser);
                    }
                }
                // Stops after the first entry even if it was empty, in which case the result is an
                // empty string.
                if (boolUserCanOnlySelectOneUser_in)
                {
                    break;
                }
            }
            return stringBuilderConfigStringData.ToString();
        }

        /// <summary>
        /// Looks up a user object under the given directory path and returns its account as
        /// DOMAIN\name, or the bare SamAccountName when SID translation fails. Paths that already
        /// use the &lt;SID=...&gt; binding form are not searched and give null. A directory error,
        /// or a path with no user object beneath it, also gives null.
        /// </summary>
        private string ParseUserByPath(string stringPath_in)
        {
            string stringReturn = null;
            // Try to get sid from path
           if (!stringPath_in.StartsWith("LDAP://<SID=", StringComparison.CurrentCultureIgnoreCase))
           {
               try
               {
                   using (DirectoryEntry directoryEntry = new DirectoryEntry(stringPath_in))
                   using (DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry))
                   {
                       // FindOne uses the searcher's default subtree scope, so the first user
                       // found at or below the entry is taken.
                       directorySearcher.Filter = "(ObjectCategory=user)";
                       SearchResult searchResult = directorySearcher.FindOne();
                       if (searchResult != null)
                       {
                           try
                           {
                               ResultPropertyValueCollection propertyValueCollection = searchResult.Properties["objectsid"];
                               // objectsid arrives as the binary SID; offset 0 reads it from the
                               // start of the array.
                               byte[] sidBytes = (byte[])propertyValueCollection[0];
                               System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(sidBytes, 0);
                               // Translate throws when the SID cannot be mapped to a name. The
                               // catch leaves the result null so the SamAccountName fallback runs.
                               System.Security.Principal.NTAccount account = (System.Security.Principal.NTAccount)sid.Translate(typeof(System.Security.Principal.NTAccount));
                               stringReturn = account.ToString();
                           }
                           catch (Exception exception)
                           {
                               string stringMessage = exception.Message;

                           }
                           if (stringReturn == null)
                           {
                               using (DirectoryEntry directoryEntryResult = searchResult.GetDirectoryEntry())
                               {
                                   stringReturn = directoryEntryResult.Properties["SamAccountName"].Value.ToString();
                               }
                           }
                       }
                   }
               }
               catch (Exception exception)
               {
                   string stringMessage = exception.Message;
               }
           }
            return stringReturn;
        }
    }
}
