/*
 * Wraps the Windows shell folder-picker dialog for selecting a directory. SelectFolder parses the
 * starting path into a shell item ID list and fills a BROWSEINFO with the owner window, caption,
 * flags and OnBrowseEvent as the callback. It then blocks in SHBrowseForFolder until the user
 * closes the dialog. While the dialog runs, the callback reads _initialPath, which SelectFolder
 * stores beforehand, so that field must be set before the dialog opens. The chosen item ID list is
 * turned back into a file-system path, and every native buffer is freed in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvovio.Installation.UI
{
	public class BrowseForFolder : IDisposable
	{
		/// <summary>
		/// Bit flags for BROWSEINFO.ulFlags; SelectFolder ORs the new-style and shareable bits
		/// together.
		/// </summary>
		private uint BIF_NEWDIALOGSTYLE = 0x0040;
		private uint BIF_NONEWFOLDERBUTTON = 0x0200;
		private uint BIF_SHAREABLE = 0x8000;
		
		/// Return Type: bool
		///ppidl: LPITEMIDLIST->_ITEMIDLIST*
		///pszPath: LPWSTR->WCHAR*
		[System.Runtime.InteropServices.DllImportAttribute("shell32.dll", EntryPoint="SHGetPathFromIDList", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)]
		static extern bool SHGetPathFromIDList(System.IntPtr pidl, System.IntPtr pszPath);
		
		[System.Runtime.InteropServices.DllImportAttribute("shell32.dll", EntryPoint="SHParseDisplayName")]
		static extern int SHParseDisplayName([System.Runtime.InteropServices.InAttribute()][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszName, System.IntPtr pBndContext, out System.IntPtr ppidl, uint AttrToQuery, out uint ResultAttr);
		
		private delegate int BrowseCallbackProc(System.IntPtr hwnd, int msg, System.IntPtr lp, System.IntPtr wp);
		
		/// <summary>
		/// Sequential layout so the fields marshal in the order the native browse-info structure
		/// expects.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct BROWSEINFO
		{
			public System.IntPtr hwndOwner;
			public System.IntPtr pidlRoot;
			/// <summary>
			/// Receives the display name of the selected item; SelectFolder points it at a buffer
			/// of 260 characters.
			/// </summary>
			public System.IntPtr pszDisplayName;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string lpszTitle;
			public uint ulFlags;
			public BrowseCallbackProc lpfn;
			public System.IntPtr lParam;
			public int iImage;
		}
		
		public const int WM_USER = 0x0400;
		public const int BFFM_INITIALIZED = 1;
		public const int BFFM_SELCHANGED = 2;
		public const int BFFM_VALIDATEFAILEDA = 3;
		public const int BFFM_VALIDATEFAILEDW = 4;
		public const int BFFM_IUNKNOWN = 5;
		public const int BFFM_SETSTATUSTEXTA = WM_USER + 100;
		public const int BFFM_ENABLEOK = WM_USER + 101;
		public const int BFFM_SETSELECTIONA = WM_USER + 102;
		public const int BFFM_SETSELECTIONW = WM_USER + 103;
		public const int BFFM_SETSTATUSTEXTW = WM_USER + 104;
		public const int BFFM_SETOKTEXT = WM_USER + 105;
		public const int BFFM_SETEXPANDED = WM_USER + 106;
		
		
		/// Return Type: LRESULT->LONG_PTR->int
		///hWnd: HWND->HWND__*
		///Msg: UINT->unsigned int
		///wParam: WPARAM->UINT_PTR->unsigned int
		///lParam: LPARAM->LPVOID->int
		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint="SendMessage")]
		public static extern System.IntPtr SendMessage(System.Runtime.InteropServices.HandleRef hWnd, uint Msg, long wParam, System.IntPtr lParam);

		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint="SendMessage", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern System.IntPtr SendMessage(System.Runtime.InteropServices.HandleRef hWnd, uint Msg, System.IntPtr wParam, System.IntPtr lParam);

		/// <summary>
		/// The string overload lets BFFM_SETSELECTIONW carry a path directly as lParam.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern IntPtr SendMessage(HandleRef hWnd, Int32 msg, Int32 wParam, string lParam);
		
		
		/// Return Type: LPITEMIDLIST->_ITEMIDLIST*
		///lpbi: LPBROWSEINFO->_browseinfo*
		[DllImport("shell32.dll", EntryPoint="SHBrowseForFolder")]
		static extern IntPtr SHBrowseForFolder(ref BROWSEINFO lpbi);

		private string _initialPath;

		/// <summary>
		/// Invoked by the dialog on the thread that called SelectFolder; returning 0 for every
		/// message accepts the dialog's default handling.
		/// </summary>
		public int OnBrowseEvent(IntPtr hWnd, int msg, IntPtr lp, IntPtr lpData)
		{
			switch (msg)
			{
				case BFFM_INITIALIZED:
					// A wParam of 1 tells the dialog that lParam is a path string rather than an
					// item ID list.
					SendMessage(new HandleRef(null, hWnd), BFFM_SETSELECTIONW, 1, _initialPath);
					break;

				// Here lp is the item ID list of the new selection; items with no file-system path
				// make SHGetPathFromIDList fail, and the status text is then left unchanged.
				case BFFM_SELCHANGED:
					IntPtr path = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
					if (SHGetPathFromIDList(lp, path))
					{
						SendMessage(new HandleRef(null, hWnd), BFFM_SETSTATUSTEXTW, IntPtr.Zero, path);
					}
					Marshal.FreeHGlobal(path);

					break;
			}
			return 0;
		} 

		public string SelectFolder(string caption, string initialPath, IntPtr parentHandle)
		{
			IntPtr initPath;
			uint testInt = 0;

			// Converts the path string into an item ID list, which the shell allocates and the
			// finally block releases with FreeCoTaskMem.
			SHParseDisplayName(initialPath, IntPtr.Zero, out initPath, 0, out testInt);

			_initialPath = initialPath;

			var displayName = new StringBuilder(256);
			var pszPath = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
			IntPtr pidl = IntPtr.Zero;
			// Holding the delegate in a local keeps it reachable while native code may still call
			// it during SHBrowseForFolder.
			BrowseCallbackProc callback = OnBrowseEvent;

			var browseInfo = new BROWSEINFO();
			browseInfo.hwndOwner = parentHandle;
			// Using the parsed folder as the root limits browsing to that folder and what lies
			// below it.
			browseInfo.pidlRoot = initPath;
			browseInfo.pszDisplayName = pszPath;
			browseInfo.lpszTitle = caption;
			browseInfo.ulFlags = BIF_NEWDIALOGSTYLE | BIF_SHAREABLE;
			browseInfo.lpfn = callback;
			browseInfo.lParam = IntPtr.Zero;
			browseInfo.iImage = 0;

			try
			{
				pidl = SHBrowseForFolder(ref browseInfo);

				// A cancelled dialog returns a zero pidl, so this check fails and the method
				// returns null; the finally block still runs.
				if (!SHGetPathFromIDList(pidl, pszPath))
				{
					return null;
				}

				displayName.Append(Marshal.PtrToStringAuto(pszPath));
			}
			finally
			{
				Marshal.FreeCoTaskMem(pidl);
				Marshal.FreeCoTaskMem(initPath);
				Marshal.FreeHGlobal(pszPath);
				pszPath = IntPtr.Zero;
				callback = null;
			}

			return displayName.ToString();
		}

		/// <summary>
		/// Clears only the stored initial path, because every native buffer is already freed inside
		/// SelectFolder.
		/// </summary>
		public void Dispose()
		{
			this._initialPath = null;
		}

	}
}
