using System;
using System.Collections.Generic;

namespace Brareza.LogViewer.Interfaces
{
	/// <summary>
	/// A store of log entries, addressed by index and by DataHash.
	/// </summary>
	public interface ILogDataStore : IDisposable
	{
		/// <summary>
		/// The store that holds the entries (itself for a plain store).
		/// </summary>
		ILogDataStore InnerStore { get; }
		void Insert(IList<LogData> data);
		LogData Retrieve(int index);
		LogData Retrieve(Guid hash);
		IList<LogData> RetrieveRange(int index, int length);
		int RetrieveRange(int index, int length, LogData[] results);
		int DataHashToIndex(Guid dataHash);
		void Clear();
		int Count { get; }
		int Capacity { get; }
		void EnsureCapacity(int size);
		event DataInsertedEventHandler DataInserted;
		bool CollectStats { get; set; }
		void ClearStats();
		/// <summary>
		/// Entries inserted per second.
		/// </summary>
		double GrowSpeed { get; }
	}
}
