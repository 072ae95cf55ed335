/*
 * Keeps log entries in memory in arrival order, with a dictionary from each entry's DataHash to
 * its position, so entries can be fetched by index or by hash. Insert appends under the array's
 * write lock, records each position, feeds the batch size to the growth sampler and then raises
 * DataInserted. Readers take the read lock. When the count reaches MaxCount, the oldest entries
 * are trimmed through RemoveRange. On its first use since construction or Clear, RemoveRange sorts
 * by date; every call then rebuilds the whole hash index, because positions shift.
 */
using System.Collections.Generic;
using Brareza.LogViewer.Framework;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.UI.Forms;

namespace Brareza.LogViewer.Constructs
{
	public partial class MemoryDataStoreLog : ILogDataStore
	{
		public const int DEFAULT_CAPACITY = 10000;
		public const int DEFAULT_MAX_COUNT = 10000000;
		/// <summary>
		/// Each inserted batch size is passed to it with the current UTC tick time; GrowSpeed reads
		/// it by passing a count of zero.
		/// </summary>
		private readonly SamplingSpeedCalc _calcGrow = new SamplingSpeedCalc(1.0, 2);
		private readonly AutoGrowArray<LogData> _entries = new AutoGrowArray<LogData>(DEFAULT_CAPACITY, 2, true);
		/// <summary>
		/// Maps DataHash to position in _entries, so it has to be rebuilt whenever entries move, as
		/// RemoveRange does.
		/// </summary>
		private readonly Dictionary<System.Guid, int> _hashes = new Dictionary<System.Guid, int>(DEFAULT_CAPACITY);
		/// <summary>
		/// Stays 0 until RemoveRange has sorted the entries once; Clear sets it back to 0, so the
		/// next removal sorts again.
		/// </summary>
		private int _resorted;

		public MemoryDataStoreLog()
		{
			MaxCount = DEFAULT_MAX_COUNT;
		}

		public int MaxCount { get; set; }

		private class FastDateComparer : IComparer<LogData>
		{
			#region IComparer<LogData> Members

			public int Compare(LogData x, LogData y)
			{
				return x.Date.CompareTo(y.Date);
			}

			#endregion
		}

		#region ILogDataStore Members

		public ILogDataStore InnerStore
		{
			get { return this; }
		}

		public virtual void Insert(IList<LogData> data)
		{
			if (data == null || data.Count == 0)
				return;

			_calcGrow.Next(data.Count, System.DateTime.UtcNow.Ticks);
			// Trims to 90% of MaxCount before adding: with MaxCount 10,000,000 and Count
			// 10,000,000, remainingCount is 1,000,000 and the first million entries go. The new
			// batch is added on top, so Count ends above that target.
			if (Count >= MaxCount)
			{
				int remainingCount = _entries.Count - MaxCount*9/10;
				RemoveRange(0, remainingCount); // delete first 10% of entries whenever we hit this limit
			}

			using (_entries.Lock.Enter(LockMode.Write))
			{
				foreach (LogData d in data)
				{
					int index = _entries.Count;
					_entries.Add(d);
					// A repeated DataHash overwrites the earlier mapping, so hash lookups return
					// the latest entry with that hash.
					_hashes[d.DataHash] = index;
				}
			}

			// Raised after the write lock has been released.
			OnDataInserted(data);
		}

		public virtual LogData Retrieve(int index)
		{
			if (index < 0 || index >= _entries.Count)
				return null;

			using (_entries.Lock.Enter(LockMode.Read))
				return _entries[index];
		}

		public LogData Retrieve(System.Guid hash)
		{
			using (_entries.Lock.Enter(LockMode.Read))
			{
				int index;
				if (_hashes.TryGetValue(hash, out index))
					return _entries[index];
			}

			return null;
		}

		public virtual IList<LogData> RetrieveRange(int index, int length)
		{
			using (_entries.Lock.Enter(LockMode.Read))
			{
				if (index < 0 || index >= _entries.Count)
					return new LogData[0];

				// The length is clipped to what remains: with 100 entries, index 95 and length 10
				// give 5 entries.
				length = System.Math.Min(_entries.Count - index, length);
				var ret = new LogData[length];
				for (int i = 0; i < ret.Length; i++)
					ret[i] = _entries[index + i];

				return ret;
			}
		}

		/// <summary>
		/// Fills the caller's array from position 0 and returns how many items were written; the
		/// array must hold at least that many.
		/// </summary>
		public int RetrieveRange(int index, int length, LogData[] results)
		{
			using (_entries.Lock.Enter(LockMode.Read))
			{
				if (index < 0 || index >= _entries.Count)
					return 0;

				length = System.Math.Min(_entries.Count - index, length);
				for (int i = 0; i < length; i++)
					results[i] = _entries[index + i];

				return length;
			}
		}

		public virtual int DataHashToIndex(System.Guid dataHash)
		{
			using (_entries.Lock.Enter(LockMode.Read))
			{
				int index;
				if (_hashes.TryGetValue(dataHash, out index))
					return index;
			}

			return -1;
		}

		#endregion

		public virtual int RemoveRange(int index, int length)
		{
			using (_entries.Lock.Enter(LockMode.Write))
			{
				// A negative start is clipped to 0 and shortens the range: index -5 with length 10
				// becomes index 0 with length 5.
				if (index < 0)
				{
					length = length + index;
					index = 0;
				}
				if (index + length > _entries.Count)
					length = _entries.Count - index;

				if(length <= 0)
					return 0;

				// Positions shift after the removal, so the map is cleared here and rebuilt from
				// the remaining entries below.
				_hashes.Clear();

				// Only the first removal sorts by date, so on that call position 0 holds the
				// earliest date; entries inserted later are appended without sorting.
				if (System.Threading.Interlocked.CompareExchange(ref _resorted, 1, 0) == 0)
					_entries.Sort(new FastDateComparer());

				_entries.RemoveRange(index, length);

				for (int i = 0; i < _entries.Count; i++)
					_hashes[_entries[i].DataHash] = i;
				return length;
			}
		}

		#region ILogDataStore Members

		public virtual void Clear()
		{
			using (_entries.Lock.Enter(LockMode.Write))
			{
				System.Threading.Interlocked.Exchange(ref _resorted, 0);

				_entries.Clear(DEFAULT_CAPACITY);
				_hashes.Clear();
			}
		}

		public virtual int Count
		{
			get { return _entries.Count; }
		}

		public int Capacity
		{
			get { return _entries.Capacity; }
		}

		public void EnsureCapacity(int size)
		{
			if (_entries.Capacity >= size)
				return;

			using (_entries.Lock.Enter(LockMode.Write))
				_entries.Capacity = ((size + DEFAULT_CAPACITY - 1)/DEFAULT_CAPACITY)*DEFAULT_CAPACITY;
		}

		#endregion

		protected virtual void OnDataInserted(IList<LogData> data)
		{
			// A handler exception is shown through DialogBase.ShowExternal and does not reach the
			// caller of Insert.
			try
			{
				if (DataInserted != null)
					DataInserted(this, data);
			}
			catch (System.Exception ex)
			{
				DialogBase.ShowExternal(ex);
			}
		}

		#region ILogDataStore Members

		public event DataInsertedEventHandler DataInserted;

		#endregion

		#region ILogDataStore Members


		public bool CollectStats { get; set; }

		public void ClearStats()
		{
			using (_entries.Lock.Enter(LockMode.Write))
				_calcGrow.Reset();
		}

		public double GrowSpeed
		{
			// Calls Next with a count of zero at the current time, so each read still goes through
			// the shared sampler.
			get { return _calcGrow.Next(0, System.DateTime.UtcNow.Ticks); }
		}

		#endregion

		#region IDisposable Members

		public virtual void Dispose()
		{
		}

		#endregion
	}
}
