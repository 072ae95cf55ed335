/*
 * Tracks one deadlock retry sequence: its attempt count, limit, last exception, start time and
 * total time spent sleeping. Callers advance it with Update, then ask AdviceSleepBeforeRetry for a
 * back-off delay or call SleepBeforeRetry to wait. The delay grows with RetryCount and with the
 * recorded sleep, so passing updateSleepTime=true makes later waits longer. ToString gives a
 * one-line progress summary for logging.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;


namespace Brareza.Database
{
    /// <summary>
    /// Start on the very first retry and starting epoch
    /// </summary>
    public class DeadlockRetryArgs
    {
        private string _name;

        /// <summary>
        /// Set when the object is constructed, in local time; ToString measures the total elapsed
        /// time from here.
        /// </summary>
        public readonly DateTime FirstRetryTime = DateTime.Now;

        public TimeSpan SleptRetrying { get; internal set; } = TimeSpan.Zero;

        internal DeadlockRetryArgs(string name, int maxRetries = -1, int defaultDelay = -1)
        {
            Name = name;
            // Zero or negative means unlimited, stored as Int32.MaxValue; ToString then leaves out
            // the "/max" part.
            MaxRetries = maxRetries <= 0 ? Int32.MaxValue : maxRetries;
            // Only negative values fall back to 100 ms; zero is kept.
            DefaultDelay = defaultDelay < 0 ? 100 : defaultDelay;
        }

        public DeadlockRetryArgs(int retryCount, Exception ex)
            : this(null)
        {
            Update(retryCount, ex);
        }

        public DeadlockRetryArgs(int retryCount, int maxRetryCount, Exception ex)
            : this(null, maxRetryCount)
        {
            Update(retryCount, ex);
        }

        public int MaxRetries { get; internal set; }

        public int RetryCount { get; internal set; }

        public Exception Exception { get; internal set; }

        public string Name
        {
            get { return _name ?? "Deadlock"; }
            // Empty is stored as null, so the getter falls back to "Deadlock".
            set { _name = String.IsNullOrEmpty(value) ? null : value; }
        }

        public int DefaultDelay { get; }

        public override string ToString()
        {
            // Example: RetryCount 3, MaxRetries 5 gives "attempts=3/5, started=..., sleep=...,
            // total time=..."; sleep appears only after the first retry.
            return
                $"attempts={RetryCount:N00}{(MaxRetries > 0 && MaxRetries != Int32.MaxValue ? "/" + MaxRetries.ToString("N00") : String.Empty)}, " +
                $"started={FirstRetryTime.ToLongTimeString()}{(RetryCount > 1 ? $", sleep={SleptRetrying}" : null)}, " +
                $"total time={DateTime.Now - FirstRetryTime}";
        }

        /// <summary>
        /// Calculates how much time (in milliseconds) we should sleep. Will range from 100ms to upto 30s (scaled
        /// exponential backoff), no matter how long we actually want to deadlock.
        /// </summary>
        /// <param name="stepMs">Number of milliseconds to step per retry count, if less than 0, 
        /// uses <see cref="DefaultDelay"/></param>
        /// <returns></returns>
        public int AdviceSleepBeforeRetry(int stepMs)
        {
            if (stepMs < 0) { stepMs = this.DefaultDelay; }
            // The step scales with RetryCount, and the time already slept is added on top. The cap
            // is 30000 ms, or stepMs if that is larger. Example: RetryCount 3, stepMs 100, 250 ms
            // already slept gives min(300+250, 30000) = 550, plus the jitter from
            // RandomOps.Next(50).
            return Math.Min(RetryCount * stepMs + (int) SleptRetrying.TotalMilliseconds, Math.Max(stepMs, 30000)) + Brareza.Diagnostics.Utility.RandomOps.Next(50);
        }

        public void SleepBeforeRetry(int stepMs, bool updateSleepTime)
        {
            // Once the limit is reached it returns at once without sleeping.
            if (RetryCount >= MaxRetries)
            {
                return;
            }
            // Clamped to at least 1 ms, even when stepMs or RetryCount is zero.
            int delay = Math.Max(1, AdviceSleepBeforeRetry(stepMs));
            var dt = updateSleepTime ? DateTime.UtcNow : DateTime.MinValue;
            try
            {
                Brareza.Profiling.Threading.ProfilingPerformance.Sleep(delay, true);
            }
            finally
            {
                // Runs in finally, so the time slept is counted even if Sleep throws.
                if (updateSleepTime)
                {
                    SleptRetrying += (DateTime.UtcNow - dt);
                }
            }
        }

        public void SleepBeforeRetry(int stepMs)
        {
            SleepBeforeRetry(stepMs, false);
        }

        [Obsolete("Not used and out of design. KL @ 2020/08/26")]
        public static DeadlockRetryArgs Next(DeadlockRetryArgs current, int retry, int max, Exception ex)
        {
            if (current == null)
            {
                return new DeadlockRetryArgs(retry, max, ex);
            }
            current.RetryCount = retry;
            current.MaxRetries = max;
            current.Exception = ex;
            return current;
        }

        /// <summary>
        /// Returns this so the constructors and callers can chain the update.
        /// </summary>
        internal DeadlockRetryArgs Update(int step, Exception ex)
        {
            RetryCount = step;
            Exception = ex;
            return this;
        }
    }
}
