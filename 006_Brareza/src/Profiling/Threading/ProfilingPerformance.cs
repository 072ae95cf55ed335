/*
 * Blocks the calling thread with Thread.Sleep, then returns true.
 */
using System.Threading;

namespace Brareza.Profiling.Threading
{
    public static class ProfilingPerformance
    {
        public static bool Sleep(int milliseconds, bool throwOnShutdown)
        {
            Thread.Sleep(milliseconds);
            return true;
        }
    }
}
