/*
 * Sets the current thread to Lowest priority on creation and restores the saved priority on
 * Dispose. Use it in a using block on a single thread, because Dispose changes whichever thread
 * calls it.
 */
using System;
using System.Threading;

namespace Alvovio.Telemetry.Helpers
{
	public class ThreadPriorityHelper : IDisposable
	{
		private ThreadPriority _InitialPriority;
		
		private ThreadPriorityHelper()
		{
			_InitialPriority = Thread.CurrentThread.Priority;
			Thread.CurrentThread.Priority = ThreadPriority.Lowest;
		}
		
		public static ThreadPriorityHelper RunInLowerPriority()
		{
			return new ThreadPriorityHelper();
		}

		#region IDisposable Members

		public void Dispose()
		{
			Thread.CurrentThread.Priority = _InitialPriority;
		}

		#endregion
	}
}
