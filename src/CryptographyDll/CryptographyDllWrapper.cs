using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

namespace CryptographyDll
{
	/// <summary>
	/// Loads secRMM10.dll on first use and calls its exported encrypt and decrypt functions through
	/// delegates; Dispose frees the library.
	/// </summary>
	public class CryptographyDllWrapper : IDisposable
	{
		private static string m_DllName = "secRMM10.dll";
		private static string m_stringEncryptionFunctionName = "CryptographyDllEncrypt";
		private static string m_stringDecryptionFunctionName = "CryptographyDllDecrypt";
		private static string m_stringReleaseUnManagedMemoryFunctionName = "CryptographyDllReleaseUnManagedMemory";
		/// <summary>
		/// Set once a load attempt finishes without an exception, even if no library was found, so
		/// later calls do not retry until Dispose.
		/// </summary>
		private bool m_boolDllIsLoaded = false;

		private IntPtr m_IntPtrDllHandle = IntPtr.Zero;

			IntPtr m_IntPtrAddressOfCryptographyDllEncrypt = IntPtr.Zero;
			CryptographyDllEncrypt	m_pCryptographyDllEncrypt = null;

			IntPtr m_IntPtrAddressOfCryptographyDllDecrypt = IntPtr.Zero;
			CryptographyDllDecrypt	m_pCryptographyDllDecrypt = null;

			IntPtr m_IntPtrAddressOfCryptographyDllReleaseUnManagedMemory = IntPtr.Zero;
			CryptographyDllReleaseUnManagedMemory m_pCryptographyDllReleaseUnManagedMemory = null;
			private bool m_boolIsSCCMConsoleExtension = false;

		public CryptographyDllWrapper()
		{
		}

		/// <summary>
		/// Method exists in case calling process is Microsoft System Center Configuration Manager console extension.
		/// This is because when Microsoft System Center Configuration Manager console extensions are loaded, they
		/// are loaded into the Microsoft System Center Configuration Manager mmc, which results in the
		/// .exe name (AppDomain.CurrentDomain.FriendlyName) and current directory (Directory.GetCurrentDirectory())
		/// returning the path of the mmc and not the console extension. Thus, this approach is used to
		/// provide the console extensions with an alternative approach for determining the full name of
		/// the .dll to be dynamically loaded and LoadLibrary
		/// </summary>
		/// <param name="boolIsSCCMConsoleExtension_in"></param>
		public void SetIsSCCMConsoleExtension(bool boolIsSCCMConsoleExtension_in)
		{
			m_boolIsSCCMConsoleExtension = boolIsSCCMConsoleExtension_in;
		}

		/// <summary>
		/// Returns null when the library is not loaded or the native call fails; exceptions are
		/// swallowed.
		/// </summary>
		public string Encrypt(string stringToEncrypt_in)
		{
			string		stringAnsiEncryptedData = null;

			if(!m_boolDllIsLoaded){
				DynamicallyLoadDll();
			}

			if(m_boolDllIsLoaded)
			{
				//
				// invoking the Unmanaged Function [CryptographyDllEncrypt], exported from
				// the UnManagedDLL wrapper...
				//
				IntPtr	IntPtrArgsData = IntPtr.Zero;
				IntPtr IntPtrURLEncodedEncryptedData = IntPtr.Zero;
				try
				{
					// The text is passed as UTF-16 with its length in characters; the result is
					// read back as an ANSI string.
					IntPtrArgsData = Marshal.StringToHGlobalUni(stringToEncrypt_in);
					IntPtrURLEncodedEncryptedData = m_pCryptographyDllEncrypt(IntPtrArgsData, stringToEncrypt_in.Length);
					stringAnsiEncryptedData = Marshal.PtrToStringAnsi(IntPtrURLEncodedEncryptedData);
				}

				catch(Exception)
				{
				}

				finally
				{
					// Both buffers are freed after the result is copied, or after a step that failed; the native
					// buffer goes back through the library's own release function rather than Marshal.
					Marshal.FreeHGlobal(IntPtrArgsData);
					if(IntPtrURLEncodedEncryptedData != IntPtr.Zero){
						m_pCryptographyDllReleaseUnManagedMemory(IntPtrURLEncodedEncryptedData);
					}
				}
			}
			return stringAnsiEncryptedData;
		}

		/// <summary>
		/// Returns null when the library is not loaded or the native call fails; unlike Encrypt,
		/// the result is read as a UTF-16 string.
		/// </summary>
		public string Decrypt(string stringToDecrypt_in)
		{
			string		stringDecryptedData = null;

			if(!m_boolDllIsLoaded){
				DynamicallyLoadDll();
			}

			if(m_boolDllIsLoaded)
			{
				//
				// invoking the Unmanaged Function [CryptographyDllDecrypt], exported from
				// the UnManagedDLL wrapper...
				//
				IntPtr	IntPtrEncryptedData = IntPtr.Zero;
				IntPtr IntPtrURLEncodedUnEncryptedData = IntPtr.Zero;
				try
				{
					IntPtrEncryptedData = Marshal.StringToHGlobalUni(stringToDecrypt_in);
					IntPtrURLEncodedUnEncryptedData = m_pCryptographyDllDecrypt(IntPtrEncryptedData, stringToDecrypt_in.Length);
					stringDecryptedData = Marshal.PtrToStringUni(IntPtrURLEncodedUnEncryptedData);
				}

				catch(Exception ex)
				{
				    string stringExceptionMessage = ex.Message;
				}

				finally
				{
					Marshal.FreeHGlobal(IntPtrEncryptedData);
					if(IntPtrURLEncodedUnEncryptedData != IntPtr.Zero){
						m_pCryptographyDllReleaseUnManagedMemory(IntPtrURLEncodedUnEncryptedData);
					}
				}
			}
			return stringDecryptedData;
		}

		/// <summary>
		/// Returns the install folder from the registry unless the caller is a console extension,
		/// then falls back to this assembly's folder; may return null when both fail.
		/// </summary>
		private string GetDllFullPath()
		{
			string stringFullPath = null;

			try
			{
				if (m_boolIsSCCMConsoleExtension == false)
				{
					try
					{
                        string stringKeyName = "SOFTWARE\\Microsoft\\MMC\\SnapIns\\FX:{4bbd4ebc-d808-4efc-b0a6-83c62e4ac931}";
                        string stringValueName = "ApplicationBase";
                        //The path of the "main" application would be the path of the ClickOnce install when the
                        //application was installed using ClickOnce, which isn't the path of the secRMM install.
                        //The path of the secRMM install is obtained from the registry instead.
                        Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
                        Microsoft.Win32.RegistryKey registrySubKey = registryKey.OpenSubKey(stringKeyName);
                        stringFullPath = (string)registrySubKey.GetValue(stringValueName);
					}
					catch(Exception ex)
					{
                        string stringExceptionMessage = ex.Message;
					}
				}

				// Reached when the registry lookup was skipped, threw, or returned no value.
				if(stringFullPath == null)
				{
					stringFullPath = Assembly.GetExecutingAssembly().Location;
					stringFullPath = Path.GetDirectoryName(stringFullPath);
				}
			}

			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("ManagedCryptographyDllWrapper, GetDllFullPath\n" + ex.Message);
			}

			finally
			{
			}
			return stringFullPath;
		}

		/// <summary>
		/// Loading order: from the install folder, then by bare name using the normal search path,
		/// then, inside the Excel workbook only, the x86 library from the ClickOnce folder.
		/// </summary>
		private bool DynamicallyLoadDll()
		{
			if(m_IntPtrDllHandle == IntPtr.Zero){
				try
				{
					// A null path from GetDllFullPath throws on EndsWith, which the outer catch
					// swallows, leaving the flag false.
					string stringFullPath = GetDllFullPath();
					 
					 //make sure it ends with a trailing backslash
					 if(!stringFullPath.EndsWith("\\")){
                        stringFullPath += "\\";
					 }
					  
					 //give it a filename...
					 stringFullPath += m_DllName;

                    //Attempt to load secRMM10.dll
                    // First Try and load it from the install folder by its full path, so that a file of the same name in the working
                    // directory or the search path is not loaded in its place.
     				
                    if(m_IntPtrDllHandle == IntPtr.Zero)
                    {
                        m_IntPtrDllHandle = DynamicDllLoad.LoadLibrary(stringFullPath);
                    }

                    // Then by name only. This will work if the dll is in the same folder as the .exe which loads it, or
                    // if secRMM10.dll is in the path appropriate for the operating system.
                    if(m_IntPtrDllHandle == IntPtr.Zero)
                    {
                        m_IntPtrDllHandle = DynamicDllLoad.LoadLibrary(m_DllName);
                    }
     				
                    if(m_IntPtrDllHandle == IntPtr.Zero)
                    {
						string stringFriendlyName = AppDomain.CurrentDomain.FriendlyName;

						// Matches the exact workbook file name; any other host skips this last
						// attempt.
						if (stringFriendlyName == "secRMMExcelWorkbook.xlsx")
						{
							//Then this is the Excel workbook, which for some reason COULD NOT load the secRMM
							//dll and or the secRMMRemovableMediaChartsUserControl, even though it can locate those
							//dll's in the same directory as where the skeleton is located. Thus, load secRMM10.dll
							//directly from where the skeleton is located
							string stringPathOfSkeleton = secRMMExcelWorkbook.ClickOnceLocation.stringClickOnceLocation;
							string stringFileNameSecRMM = "secRMM10x86.dll";
							string stringFullPathToSecRMM = System.IO.Path.Combine(stringPathOfSkeleton, stringFileNameSecRMM);
							if(File.Exists(stringFullPathToSecRMM))
							{
								m_IntPtrDllHandle = DynamicDllLoad.LoadLibrary(stringFullPathToSecRMM);
							}
						}
                    }
     
					if(m_IntPtrDllHandle != IntPtr.Zero)
					{
						// An export that is not found gives a zero address, and
						// GetDelegateForFunctionPointer then throws, leaving the flag false.
						m_IntPtrAddressOfCryptographyDllEncrypt = DynamicDllLoad.GetProcAddress(m_IntPtrDllHandle, m_stringEncryptionFunctionName);
						m_pCryptographyDllEncrypt = (CryptographyDllEncrypt)Marshal.GetDelegateForFunctionPointer(m_IntPtrAddressOfCryptographyDllEncrypt, typeof(CryptographyDllEncrypt));

						m_IntPtrAddressOfCryptographyDllDecrypt = DynamicDllLoad.GetProcAddress(m_IntPtrDllHandle, m_stringDecryptionFunctionName);
						m_pCryptographyDllDecrypt = (CryptographyDllDecrypt)Marshal.GetDelegateForFunctionPointer(m_IntPtrAddressOfCryptographyDllDecrypt, typeof(CryptographyDllDecrypt));

						m_IntPtrAddressOfCryptographyDllReleaseUnManagedMemory = DynamicDllLoad.GetProcAddress(m_IntPtrDllHandle, m_stringReleaseUnManagedMemoryFunctionName);
						m_pCryptographyDllReleaseUnManagedMemory = (CryptographyDllReleaseUnManagedMemory)Marshal.GetDelegateForFunctionPointer(m_IntPtrAddressOfCryptographyDllReleaseUnManagedMemory, typeof(CryptographyDllReleaseUnManagedMemory));
					}
					else 
					{
                        System.Windows.Forms.MessageBox.Show("DynamicallyLoadDll: Could not load dll " + stringFullPath);
					}
					m_boolDllIsLoaded = true;
				}
				catch (Exception){}
			}
			return m_boolDllIsLoaded;
		}

			/// <summary>
			/// The delegates use Cdecl, which must match how the library exports these functions.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
				private delegate IntPtr CryptographyDllDecrypt(IntPtr pWCHARData_in, int intDataLen_in);

			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
				private delegate IntPtr CryptographyDllEncrypt(IntPtr pWCHARData_in, int intDataLen_in);

			[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
				private delegate IntPtr CryptographyDllReleaseUnManagedMemory(IntPtr pWCHARData_in);

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer frees the library too, so a wrapper that is never disposed still releases
		/// it.
		/// </summary>
		~CryptographyDllWrapper(){Dispose(false);}

		//release the dynamically loaded unmanaged dll
		protected virtual void Dispose(bool disposing)
		{
			// The handle, the loaded flag and the delegates are reset, so a second Dispose frees nothing and
			// a later Encrypt or Decrypt loads the library again.
			if(m_IntPtrDllHandle != IntPtr.Zero){
				DynamicDllLoad.FreeLibrary(m_IntPtrDllHandle);
				m_IntPtrDllHandle = IntPtr.Zero;
				m_boolDllIsLoaded = false;
				m_pCryptographyDllEncrypt = null;
				m_pCryptographyDllDecrypt = null;
				m_pCryptographyDllReleaseUnManagedMemory = null;
			}
		}

		#endregion
	}
}
