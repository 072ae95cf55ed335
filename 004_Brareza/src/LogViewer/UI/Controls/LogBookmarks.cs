using System;
using System.Collections.Generic;
using System.Linq;
using Brareza.LogViewer.Interfaces;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// The bookmarked entries of the grid, in the order of the view (Comparer).
	/// </summary>
	public class LogBookmarks
	{
		private readonly Dictionary<Guid, LogData> _items = new Dictionary<Guid, LogData>();
		private List<LogData> _ordered = new List<LogData>();

		public IComparer<LogData> Comparer { get; set; }

		public int Count
		{
			get { return _items.Count; }
		}

		public bool ContainsKey(Guid hash)
		{
			return _items.ContainsKey(hash);
		}

		public void Add(LogData data)
		{
			if (_items.ContainsKey(data.DataHash))
				return;
			_items.Add(data.DataHash, data);
			Resort(false);
		}

		public bool Remove(Guid hash)
		{
			if (!_items.Remove(hash))
				return false;
			_ordered.RemoveAll(d => d.DataHash == hash);
			return true;
		}

		public void Clear()
		{
			_items.Clear();
			_ordered.Clear();
		}

		/// <summary>
		/// The bookmarks in view order.
		/// </summary>
		public IList<LogData> Items
		{
			get { return _ordered; }
		}

		public IEnumerable<string> GetHashes()
		{
			return _ordered.Select(d => d.DataHash.ToString());
		}

		/// <summary>
		/// Orders the bookmarks again (after the view's sort changed); force also when the set did not change.
		/// </summary>
		public void Resort(bool force)
		{
			if (!force && _ordered.Count == _items.Count)
				return;
			_ordered = Comparer == null ? _items.Values.ToList() : _items.Values.OrderBy(d => d, Comparer).ToList();
		}
	}
}
