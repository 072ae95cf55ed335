/*
 * Lowers the calling thread to Lowest priority for the span of a using block and restores the
 * earlier priority on Dispose. Dispose resets whichever thread calls it, so it must run on the
 * thread that called RunInLowerPriority.
 */
#region .Net Directives
using System;
using System.Threading;
#endregion

namespace Alvovio.Installation
{
    internal class ThreadPriorityHelper : IDisposable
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

        #region IDisposable

        #region public void Dispose()
        public void Dispose()
        {
            Thread.CurrentThread.Priority = _InitialPriority;
        }
        #endregion

        #endregion
    }
}
