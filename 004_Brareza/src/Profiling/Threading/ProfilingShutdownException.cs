using System;

namespace Brareza.LogViewer.Framework
{
	/// <summary>
	/// Thrown by ProfilingPerformance's waits when the process is shutting down and the caller
	/// asked to be stopped then.
	/// </summary>
	[Serializable]
	public class ProfilingShutdownException : Exception
	{
		public ProfilingShutdownException()
			: base("The process is shutting down.")
		{
		}
	}
}
