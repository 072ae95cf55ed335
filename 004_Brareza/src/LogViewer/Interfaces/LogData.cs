using System;

namespace Brareza.LogViewer.Interfaces
{
	/// <summary>
	/// One log entry.
	/// </summary>
	public class LogData
	{
		/// <summary>
		/// Time of the entry with the source computer's offset from UTC.
		/// </summary>
		public DateTimeOffset Date;
		/// <summary>
		/// Priority bit (see <see cref="PriorityFilter"/>).
		/// </summary>
		public int Priority;
		public string Description;
		public string Source;
		public string Module;
		public string Process;
		public int ProcessId;
		public int ThreadId;
		/// <summary>
		/// Identifies the entry: the same line of the same file always gives the same hash.
		/// </summary>
		public Guid DataHash;
		/// <summary>
		/// The file the entry was read from.
		/// </summary>
		public string File;
	}
}
