using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Brareza.LogViewer.Utility
{
	/// <summary>
	/// The viewer's links to the Notification Server's own programs: the item browser, the
	/// diagnostics about box and debug console.
	/// </summary>
	public static class DBSupport
	{
		private static Process _debugConsole;

		/// <summary>
		/// Opens the NS item browser (at the item, when given); false when there is none here.
		/// </summary>
		public static bool ShowItemBrowser(string itemGuid)
		{
			string dir = SmpAPI.InstallDir;
			if (!SmpAPI.IsNs7 || dir == null)
				return false;
			string browser = Path.Combine(dir, "Bin", "Tools", "ItemBrowser.exe");
			if (!File.Exists(browser))
				return false;
			Process.Start(browser, string.IsNullOrEmpty(itemGuid) ? string.Empty : "/item:" + itemGuid);
			return true;
		}

		public static void AboutBox(string title, string version)
		{
			MessageBox.Show(string.Format("{0}\nVersion {1}\n\nNotification Server {2}", title, version, SmpAPI.GetValue("Version") ?? "not installed"),
				"About " + title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Starts or ends the diagnostics program's debug console.
		/// </summary>
		public static void OpenDebugConsole(bool open)
		{
			if (!open)
			{
				if (_debugConsole != null && !_debugConsole.HasExited)
					_debugConsole.CloseMainWindow();
				_debugConsole = null;
				return;
			}
			if (SmpAPI.Diagnostics.Exist && (_debugConsole == null || _debugConsole.HasExited))
				_debugConsole = Process.Start(SmpAPI.Diagnostics.Path, "/console");
		}
	}
}
