/*
 * Holds two file lists, watched and imported, behind a lock on the instance, so Get and the
 * internal setters never interleave. Get returns a new list with duplicates removed and watched
 * files first, so the caller can keep it after the lock is released.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brareza.LogViewer.Monitoring
{
	/// <summary>
	/// The files the monitor follows live and the files it imported.
	/// </summary>
	public class WatchList
	{
		private readonly List<string> _watched = new List<string>();
		private readonly List<string> _imported = new List<string>();

		public IList<string> Get(bool watched, bool imported)
		{
			lock (this)
			{
				IEnumerable<string> files = watched ? _watched : Enumerable.Empty<string>();
				if (imported)
					files = files.Concat(_imported);
				return files.Distinct().ToList();
			}
		}

		internal void SetWatched(IEnumerable<string> files)
		{
			lock (this)
			{
				_watched.Clear();
				_watched.AddRange(files);
			}
		}

		internal void AddImported(string file)
		{
			lock (this)
			{
				if (!_imported.Contains(file))
					_imported.Add(file);
			}
		}

		internal void Clear()
		{
			lock (this)
			{
				_watched.Clear();
				_imported.Clear();
			}
		}
	}
}
