using System;
using System.IO;
using Microsoft.Win32;

namespace Brareza.LogViewer.Utility
{
	/// <summary>
	/// What the viewer knows of the Notification Server installed on this computer (from its
	/// registry key); without one, IsNs7 is false and the NS menus stay off.
	/// </summary>
	public static class SmpAPI
	{
		public const string NsKey = @"SOFTWARE\Brareza\eXpress\Notification Server";

		public static string GetValue(string name)
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(NsKey))
					return key == null ? null : key.GetValue(name) as string;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// A Notification Server 7 is installed here.
		/// </summary>
		public static bool IsNs7
		{
			get
			{
				string version = GetValue("Version");
				return version != null && version.StartsWith("7.");
			}
		}

		/// <summary>
		/// The NS install folder, or null.
		/// </summary>
		public static string InstallDir
		{
			get { return GetValue("InstallDir"); }
		}

		/// <summary>
		/// The NS diagnostics program (debug console, about box).
		/// </summary>
		public static class Diagnostics
		{
			public static string Path
			{
				get
				{
					string dir = InstallDir;
					return dir == null ? null : System.IO.Path.Combine(dir, "Bin", "Tools", "Diagnostics.exe");
				}
			}

			public static bool Exist
			{
				get
				{
					string path = Path;
					return path != null && File.Exists(path);
				}
			}
		}
	}
}
