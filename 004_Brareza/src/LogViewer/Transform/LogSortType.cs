namespace Brareza.LogViewer.Transform
{
	/// <summary>
	/// Sort keys, in the order of the grid's columns (a column index casts to its sort).
	/// </summary>
	public enum LogSortType
	{
		Date = 0,
		Description = 1,
		Source = 2,
		/// <summary>Module, or the process name while the process is shown.</summary>
		Process = 3,
		/// <summary>Thread id, or the process id while the PID column is shown.</summary>
		Tid = 4,
		/// <summary>Thread id in the column after the PID.</summary>
		Tid2 = 5
	}
}
