namespace Brareza.LogViewer.Monitoring
{
	/// <summary>
	/// Which files of a watched folder are monitored while "recent files only" is on: those written
	/// in the last RecentDaysLimit days, or the RecentFileLimit newest. A negative limit is off.
	/// </summary>
	public static class MonitoredSettings
	{
		public static int RecentDaysLimit = 3;
		public static int RecentFileLimit = -10;

		/// <summary>
		/// Makes the monitor choose its files again; EClear.Full also clears the store and reads them anew.
		/// </summary>
		public static void Apply(EClear clear)
		{
			LogMonitor.Reset(clear);
		}
	}
}
