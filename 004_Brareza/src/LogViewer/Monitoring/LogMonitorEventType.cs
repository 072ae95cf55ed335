/*
 * Two monitor event kinds: still loading, or fully loaded.
 */
namespace Brareza.LogViewer.Monitoring
{
	public enum LogMonitorEventType
	{
		Loading,
		FullyLoaded
	}
}
