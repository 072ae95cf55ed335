/*
 * Times one named operation. Construction captures a new Guid key, the caller's stack trace, a
 * category and optional data items. Begin starts a HighResolutionTimer and stamps the begin time,
 * and End stops the timer, stamps the end time and sets the completion flag. Started, Complete and
 * Pending are derived from those stamps and that flag, so Begin must come before End and each can
 * succeed only once; a second call throws InvalidOperationException.
 */
using System;
using Alvovio.Installation.Logging;
using System.Diagnostics;

namespace Alvovio.Installation.Context
{
    public class MetricTransaction
    {
        private Guid _transkey;
        private string _transname;
        private HighResolutionTimer _timer;
        private bool _transComplete;
        /// <summary>
        /// DateTime.MinValue marks "not begun"; Started depends on this sentinel, so _begintime
        /// must not be set anywhere except Begin.
        /// </summary>
        private DateTime _begintime = DateTime.MinValue;
        private DateTime _endtime = DateTime.MinValue;
        private MetricCategory _category;
        private StackTrace _stacktrace;
        private object[] _data;

        public MetricTransaction(string transactionName, MetricCategory category, params object[] data) {

            _transkey = Guid.NewGuid();
            // Skipping two frames drops this constructor and its direct caller, so when it is
            // built by MetricsLogManager.BeginTransaction the trace starts at whoever called
            // BeginTransaction.
            _stacktrace = new StackTrace(2);
            _transname = transactionName;
            _category = category;
            _timer = new HighResolutionTimer();
            _data = data;
        }

        public object[] Data { get { return _data; } }
        public MetricCategory Category { get { return _category; } }
        public DateTime BeginTime { get { return _begintime; } }
        public DateTime EndTime { get { return _endtime; } }
        public void Begin() {
            if (!this.Started) {
                _timer.Start();
                _begintime = DateTime.Now;
            } else {
                throw new InvalidOperationException("Transaction is already active.");
            }
        }
        public void End() {
            if (this.Pending) {
                _transComplete = true;
                _timer.Stop();
                _endtime = DateTime.Now;
            } else {
                throw new InvalidOperationException("Transaction is not active.");
            }
        }
        public bool Started { get { return _begintime != DateTime.MinValue; } }
        public bool Complete { get { return _transComplete; } }
        /// <summary>
        /// Pending is true only between a successful Begin and End; End checks it, so End before
        /// Begin throws.
        /// </summary>
        public bool Pending { get { return this.Started && !this.Complete; } }
        public Guid Key { get { return _transkey; } }
        public string Name { get { return _transname; } }
        public double TotalMilliseconds { get { return _timer.TotalMilliseconds; } }
        public StackTrace Trace { get { return _stacktrace; } }
    }
}
