/*
 * Reads a text file of keys and value lists into memory once, in the constructor. Value lists are
 * served and replaced under a lock on the dictionary, and SaveSettings rewrites the whole file.
 * Keys match without regard to case but keep the spelling and order in which they were first set,
 * and that order is used when writing. A missing file simply starts empty, and Dispose has nothing
 * to release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brareza.LogViewer.Settings
{
	/// <summary>
	/// Values by key in a text file: a line "[key]" starts a key, each following line is one of its values.
	/// </summary>
	public class SettingsAccessHelper : IDisposable
	{
		private readonly Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string> _keys = new List<string>();

		public SettingsAccessHelper(string fileName)
		{
			FileName = fileName;
			if (!File.Exists(fileName))
				return;

			List<string> current = null;
			foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
			{
				// A line such as "[a]" starts key a. A repeated header replaces the earlier list
				// through SetValues. Lines before any header, and empty lines, are skipped.
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					current = new List<string>();
					SetValues(line.Substring(1, line.Length - 2), current);
				}
				else if (current != null && line.Length > 0)
				{
					current.Add(line);
				}
			}
		}

		public string FileName { get; private set; }

		public IList<string> Keys
		{
			get
			{
				lock (_values)
					return _keys.ToArray();
			}
		}

		public List<string> GetValues(string key)
		{
			lock (_values)
			{
				List<string> values;
				// Hands back a new list, so a caller's edits do not reach the stored one. Null
				// means the key was never set.
				return _values.TryGetValue(key, out values) ? new List<string>(values) : null;
			}
		}

		public void SetValues(string key, List<string> values)
		{
			lock (_values)
			{
				if (!_values.ContainsKey(key))
					_keys.Add(key);
				_values[key] = values;
			}
		}

		public void SaveSettings()
		{
			StringBuilder sb = new StringBuilder();
			lock (_values)
			{
				foreach (string key in _keys)
				{
					sb.Append('[').Append(key).Append("]").AppendLine();
					foreach (string value in _values[key])
						sb.AppendLine(value);
				}
			}
			// The target folder is created first so that writing to a settings path whose
			// directory does not exist yet still succeeds.
			string dir = Path.GetDirectoryName(Path.GetFullPath(FileName));
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllText(FileName, sb.ToString(), Encoding.UTF8);
		}

		public void Dispose()
		{
		}
	}
}
