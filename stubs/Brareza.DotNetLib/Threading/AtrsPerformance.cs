// Stands in for Brareza.DotNetLib.Threading.AtrsPerformance of the vendor's .NET platform library: the
// process-wide flag of an orderly shutdown, which the service raises first when it stops.
using System.Threading;

namespace Brareza.DotNetLib.Threading
{
	public static class AtrsPerformance
	{
		private static volatile bool s_shuttingDown;

		internal static readonly ManualResetEvent ShutdownEvent = new ManualResetEvent(false);

		public static bool IsShuttingDown
		{
			get { return s_shuttingDown; }
		}

		/// <summary>
		/// Appended to messages written while the process shuts down.
		/// </summary>
		public static string ShutdownSuffix
		{
			get { return s_shuttingDown ? " (shutting down)" : string.Empty; }
		}

		public static void Shutdown()
		{
			s_shuttingDown = true;
			ShutdownEvent.Set();
		}
	}
}
