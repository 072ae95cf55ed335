using System.Diagnostics;

namespace Alvovio.Installation.Logging
{
    /// <summary>
    /// Measures the time of one metric transaction with the performance counter.
    /// </summary>
    public class HighResolutionTimer
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public void Start()
        {
            _stopwatch.Start();
        }

        public void Stop()
        {
            _stopwatch.Stop();
        }

        public double TotalMilliseconds
        {
            get { return _stopwatch.Elapsed.TotalMilliseconds; }
        }
    }
}
