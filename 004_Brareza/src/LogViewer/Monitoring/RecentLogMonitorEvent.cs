namespace Brareza.LogViewer.Monitoring
{
	/// <summary>
	/// What the monitor did last: loading a file, or done.
	/// </summary>
	public class RecentLogMonitorEvent
	{
		public LogMonitorEventType Type { get; set; }
		public string File { get; set; }
	}
}
