/*
 * Stores viewer options as DWORD values under one key of the current user's registry hive.
 * MonitorRecentFiles writes true and false as 1 and 0, and reads any nonzero value as true.
 */
using System;
using Microsoft.Win32;

namespace Brareza.LogViewer.Utility
{
	/// <summary>
	/// Viewer options kept in the registry (HKCU\Software\Brareza\LogViewer).
	/// </summary>
	public static class RegistrySettings
	{
		private const string KeyName = @"Software\Brareza\LogViewer";

		public static bool MonitorRecentFiles
		{
			get { return GetInt("MonitorRecentFiles", 0) != 0; }
			set { SetInt("MonitorRecentFiles", value ? 1 : 0); }
		}

		private static int GetInt(string name, int defaultValue)
		{
			// Any failure, a missing key or a value that is not an int gives the default, so
			// reading never throws; writing through SetInt is not guarded.
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
				{
					object value = key == null ? null : key.GetValue(name);
					return value is int ? (int)value : defaultValue;
				}
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		private static void SetInt(string name, int value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
				key.SetValue(name, value, RegistryValueKind.DWord);
		}
	}
}
