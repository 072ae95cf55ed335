/*
 * Maps the values stored under one settings key to entry objects and back. Load gives an empty
 * list when the key is absent. Save keeps the first of any duplicate folders, in order, and then
 * writes the whole settings file at once.
 */
using System.Collections.Generic;
using System.Linq;
using Brareza.LogViewer.Settings;

namespace Brareza.LogViewer.Monitoring
{
	/// <summary>
	/// The folders (or files) that live monitoring watches, kept in the settings under "watchedFolders".
	/// </summary>
	public static class WatchedFoldersManager
	{
		public const string SettingsKey = "watchedFolders";

		public class WatchedFolderEntry
		{
			public string Folder { get; set; }

			public override string ToString()
			{
				return Folder;
			}
		}

		public static IList<WatchedFolderEntry> Load()
		{
			List<string> values = ProjectSettings.Settings.GetValues(SettingsKey) ?? new List<string>();
			return values.Select(v => new WatchedFolderEntry { Folder = v }).ToList();
		}

		public static void Save(IEnumerable<WatchedFolderEntry> entries)
		{
			ProjectSettings.Settings.SetValues(SettingsKey, entries.Select(e => e.Folder).Distinct().ToList());
			ProjectSettings.Settings.SaveSettings();
		}
	}
}
