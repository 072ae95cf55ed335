namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// How the log grid shows its entries; shared by every grid.
	/// </summary>
	public static class LogGridViewData
	{
		/// <summary>Search and preview look into every column, not only the message.</summary>
		public static bool DeepSearch;
		/// <summary>Column 3 shows the process name instead of the module.</summary>
		public static bool ShowProcess;
		public static bool Colorize = true;
		/// <summary>Times are shown with milliseconds.</summary>
		public static bool PreciseTime;
		/// <summary>Column 4 shows the process id and column 5 the thread id.</summary>
		public static bool ShowPID;
		public static ETimeMode TimeMode = ETimeMode.Viewer;
	}
}
