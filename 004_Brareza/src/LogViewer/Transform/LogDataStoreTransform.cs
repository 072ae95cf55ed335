using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.UI.Controls;

namespace Brareza.LogViewer.Transform
{
	/// <summary>
	/// The view over a store: the entries that pass the priority and text filters, in the chosen
	/// sort, addressed by view index and by DataHash. Every change of the view happens under Lock().
	/// </summary>
	public class LogDataStoreTransform : ILogDataStore
	{
		private static readonly object SyncRoot = new object();
		private readonly ILogDataStore _inner;
		private List<LogData> _view = new List<LogData>();
		private Dictionary<Guid, int> _index = new Dictionary<Guid, int>();
		private int _innerCount;
		private LogFilterPair _filters;
		private PriorityFilter _priorityFilter = PriorityFilter.All;
		private LogSortType _sortType = LogSortType.Date;
		private ListSortDirection _sortDirection = ListSortDirection.Ascending;

		public LogDataStoreTransform(ILogDataStore inner)
		{
			_inner = inner;
			_inner.DataInserted += InnerDataInserted;
			DataStore = this;
		}

		/// <summary>
		/// The transform the viewer shows (the last one created).
		/// </summary>
		public static LogDataStoreTransform DataStore { get; private set; }

		/// <summary>
		/// Takes the view lock; Dispose releases it.
		/// </summary>
		public static IDisposable Lock()
		{
			Monitor.Enter(SyncRoot);
			return new Unlocker();
		}

		private sealed class Unlocker : IDisposable
		{
			private int _done;

			public void Dispose()
			{
				if (Interlocked.Exchange(ref _done, 1) == 0)
					Monitor.Exit(SyncRoot);
			}
		}

		/// <summary>
		/// Grows by one at every change of the view.
		/// </summary>
		public int Version { get; private set; }

		/// <summary>
		/// The filters in force; null when there are none.
		/// </summary>
		public LogFilterPair Filters
		{
			get { return _filters; }
			set
			{
				using (Lock())
				{
					_filters = value == null || value.IsEmpty ? null : value;
					Retransform();
				}
			}
		}

		/// <summary>
		/// Adds text as a quick filter; false when that filter is already there.
		/// </summary>
		public bool SetFilters(string text, EFilterMode mode)
		{
			using (Lock())
			{
				List<LogFilter> filters = _filters == null ? new List<LogFilter>() : new List<LogFilter>(_filters.Filters);
				if (filters.Any(f => f.Text == text && f.Mode == mode))
					return false;
				filters.Add(new LogFilter(text, mode, false));
				Filters = new LogFilterPair(filters, _filters == null ? null : _filters.DialogFilters);
				return true;
			}
		}

		public PriorityFilter PriorityFilter
		{
			get { return _priorityFilter; }
			set
			{
				using (Lock())
				{
					if (_priorityFilter == value)
						return;
					_priorityFilter = value;
					Retransform();
				}
			}
		}

		public LogSortType SortType
		{
			get { return _sortType; }
		}

		public ListSortDirection SortDirection
		{
			get { return _sortDirection; }
		}

		/// <summary>
		/// Sorts the view; false when the sort was already this one.
		/// </summary>
		public bool SetSort(LogSortType sortType, ListSortDirection direction)
		{
			using (Lock())
			{
				if (_sortType == sortType && _sortDirection == direction)
					return false;
				_sortType = sortType;
				_sortDirection = direction;
				Retransform();
				return true;
			}
		}

		/// <summary>
		/// Names the sort anew when the same key moves to another column; the order stays.
		/// </summary>
		public void HelpSort(LogSortType sortType)
		{
			_sortType = sortType;
		}

		/// <summary>
		/// Orders entries by their place in the view.
		/// </summary>
		public IComparer<LogData> KeyComparer
		{
			get { return Comparer<LogData>.Create((x, y) => DataHashToIndex(x.DataHash).CompareTo(DataHashToIndex(y.DataHash))); }
		}

		/// <summary>
		/// Builds the view again from the whole store.
		/// </summary>
		public void Retransform()
		{
			using (Lock())
			{
				_innerCount = _inner.Count;
				_view = Sort(_inner.RetrieveRange(0, _innerCount).Where(Passes));
				Reindex();
			}
		}

		private bool Passes(LogData data)
		{
			return data != null && (data.Priority & (int)_priorityFilter) != 0 && (_filters == null || _filters.Passes(data));
		}

		private List<LogData> Sort(IEnumerable<LogData> data)
		{
			IComparer<LogData> cmp = SortComparer();
			return (_sortDirection == ListSortDirection.Descending ? data.OrderByDescending(d => d, cmp) : data.OrderBy(d => d, cmp)).ToList();
		}

		private IComparer<LogData> SortComparer()
		{
			switch (_sortType)
			{
				case LogSortType.Description:
					return Comparer<LogData>.Create((x, y) => string.Compare(x.Description, y.Description, StringComparison.CurrentCultureIgnoreCase));
				case LogSortType.Source:
					return Comparer<LogData>.Create((x, y) => string.Compare(x.Source, y.Source, StringComparison.CurrentCultureIgnoreCase));
				case LogSortType.Process:
					return LogGridViewData.ShowProcess
						? Comparer<LogData>.Create((x, y) => string.Compare(x.Process, y.Process, StringComparison.CurrentCultureIgnoreCase))
						: Comparer<LogData>.Create((x, y) => string.Compare(x.Module, y.Module, StringComparison.CurrentCultureIgnoreCase));
				case LogSortType.Tid:
					return LogGridViewData.ShowPID
						? Comparer<LogData>.Create((x, y) => x.ProcessId.CompareTo(y.ProcessId))
						: Comparer<LogData>.Create((x, y) => x.ThreadId.CompareTo(y.ThreadId));
				case LogSortType.Tid2:
					return Comparer<LogData>.Create((x, y) => x.ThreadId.CompareTo(y.ThreadId));
				default:
					return Comparer<LogData>.Create((x, y) => x.Date.CompareTo(y.Date));
			}
		}

		private void Reindex()
		{
			_index = new Dictionary<Guid, int>(_view.Count);
			for (int i = 0; i < _view.Count; i++)
				_index[_view[i].DataHash] = i;
			Version++;
		}

		private void InnerDataInserted(ILogDataStore sender, IList<LogData> data)
		{
			using (Lock())
			{
				// The store drops its oldest entries when full: the view is then built anew.
				if (_inner.Count != _innerCount + data.Count)
				{
					Retransform();
				}
				else
				{
					_innerCount = _inner.Count;
					List<LogData> passed = data.Where(Passes).ToList();
					if (passed.Count > 0)
					{
						passed = Sort(passed);
						IComparer<LogData> cmp = SortComparer();
						int sign = _sortDirection == ListSortDirection.Descending ? -1 : 1;
						// New entries that all sort after the view are appended, those that all sort
						// before it (the newest first) go in front; others need a full sort.
						if (_view.Count == 0 || sign * cmp.Compare(_view[_view.Count - 1], passed[0]) <= 0)
							_view.AddRange(passed);
						else if (sign * cmp.Compare(passed[passed.Count - 1], _view[0]) < 0)
							_view.InsertRange(0, passed);
						else
							_view = Sort(_view.Concat(passed));
						Reindex();
					}
				}
			}

			if (DataInserted != null)
				DataInserted(this, data);
		}

		#region ILogDataStore Members

		public ILogDataStore InnerStore
		{
			get { return _inner; }
		}

		public void Insert(IList<LogData> data)
		{
			_inner.Insert(data);
		}

		public LogData Retrieve(int index)
		{
			using (Lock())
				return index >= 0 && index < _view.Count ? _view[index] : null;
		}

		public LogData Retrieve(Guid hash)
		{
			using (Lock())
			{
				int index;
				return _index.TryGetValue(hash, out index) ? _view[index] : null;
			}
		}

		public IList<LogData> RetrieveRange(int index, int length)
		{
			using (Lock())
			{
				if (index < 0 || index >= _view.Count)
					return new LogData[0];
				return _view.GetRange(index, Math.Min(length, _view.Count - index)).ToArray();
			}
		}

		public int RetrieveRange(int index, int length, LogData[] results)
		{
			using (Lock())
			{
				if (index < 0 || index >= _view.Count)
					return 0;
				length = Math.Min(length, _view.Count - index);
				_view.CopyTo(index, results, 0, length);
				return length;
			}
		}

		public int DataHashToIndex(Guid dataHash)
		{
			using (Lock())
			{
				int index;
				return _index.TryGetValue(dataHash, out index) ? index : -1;
			}
		}

		public void Clear()
		{
			using (Lock())
			{
				_inner.Clear();
				_innerCount = 0;
				_view = new List<LogData>();
				Reindex();
			}
		}

		public int Count
		{
			get { return _view.Count; }
		}

		public int Capacity
		{
			get { return _inner.Capacity; }
		}

		public void EnsureCapacity(int size)
		{
			_inner.EnsureCapacity(size);
		}

		public event DataInsertedEventHandler DataInserted;

		public bool CollectStats
		{
			get { return _inner.CollectStats; }
			set { _inner.CollectStats = value; }
		}

		public void ClearStats()
		{
			_inner.ClearStats();
		}

		public double GrowSpeed
		{
			get { return _inner.GrowSpeed; }
		}

		#endregion

		public void Dispose()
		{
			_inner.DataInserted -= InnerDataInserted;
			_inner.Dispose();
			if (DataStore == this)
				DataStore = null;
		}
	}
}
