using System;
using System.Runtime.InteropServices;

namespace CryptographyDll
{
	/// <summary>
	/// The Windows library loader calls CryptographyDllWrapper uses to load secRMM10.dll at run time.
	/// </summary>
	public static class DynamicDllLoad
	{
		[DllImport("kernel32.dll")]
		public static extern IntPtr LoadLibrary(string stringDllToLoad_in);

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetProcAddress(IntPtr IntPtrDllHandle_in, string stringProcedureName_in);

		[DllImport("kernel32.dll")]
		public static extern bool FreeLibrary(IntPtr IntPtrDllHandle_in);
	}
}
