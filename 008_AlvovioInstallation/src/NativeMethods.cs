using System;
using System.Runtime.InteropServices;

namespace Alvovio.Installation
{
	/// <summary>
	/// Win32 calls of the installer's windows.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Brings the window to the front. Where user32 is missing (Mono on Linux), the window is left
		/// where it is.
		/// </summary>
		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			try
			{
				return SafeNativeMethods.SetForegroundWindow(hWnd);
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
		}

		private static class SafeNativeMethods
		{
			[DllImport("user32.dll")]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool SetForegroundWindow(IntPtr hWnd);
		}
	}
}
