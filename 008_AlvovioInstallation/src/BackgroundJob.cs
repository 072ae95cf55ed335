/*
 * Runs a named job on a dedicated manager thread that raises JobStarted, waits for the job's work,
 * then raises JobCompleted. Work arrives either as items queued to the thread pool through
 * QueueWorkItem, each paired with a new unsignaled ManualResetEvent under a unique id, or as
 * unstarted threads a caller adds to the Threads list. The manager waits on the registered events
 * when there are any, and otherwise starts and joins the listed threads. Abort stops the listed
 * workers and then the manager.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation
{
    internal class BackgroundJob
    {
        /// <summary>
        /// Runs RunManagerThread, carries the job's Name, and takes EnvironmentInfo.Culture as its
        /// culture.
        /// </summary>
        Thread _mgrthread;
        List<Thread> _threads;
        List<WaitCallback> _work;
        Hashtable _threadstate;

        /// <summary>
        /// Maps each queued item's id to its event; ids stay unique because QueueWorkItem rejects a
        /// repeat.
        /// </summary>
        Dictionary<String, ManualResetEvent> _resetEvents;

        public BackgroundJob()
        {
            _threads = new List<Thread>();
            _threadstate = new Hashtable();
            _mgrthread = new Thread(() => RunManagerThread());
            _mgrthread.CurrentCulture = EnvironmentInfo.Culture;
            _mgrthread.CurrentUICulture = EnvironmentInfo.Culture;
            _work = new List<WaitCallback>();
            _resetEvents = new Dictionary<string, ManualResetEvent>();
        }

        public event EventHandler JobStarted;
        public event EventHandler JobCompleted;
        public event EventHandler JobAborted;

        void RunManagerThread()
        {
            // The count reflects only workers that are running, since pooled threads add
            // themselves when they start and leave when their work returns.
            LogActivity.ReportInfo(String.Format("BackgroundJob - Starting Job: {0} containing {1} worker threads", Name, Threads.Count));
            if (JobStarted != null)
                JobStarted(this, EventArgs.Empty);

            StartJobsAndWait();

            LogActivity.ReportInfo(String.Format("BackgroundJob - {0}/{0} Worker threads for Job '{1}' have Completed.", Threads.Count, Name));
            if (JobCompleted != null)
                JobCompleted(this, EventArgs.Empty);
        }

        public IList<Thread> Threads
        {
            get { return _threads; }
        }

        public Hashtable ThreadStateItems
        {
            get { return _threadstate; }
        }

        /// <summary>
        /// Under the list lock, aborts each listed worker that has not Stopped, then raises
        /// JobAborted, then aborts the manager if it is still running; a manager aborted before
        /// StartJobsAndWait returns never raises JobCompleted.
        /// </summary>
        public void Abort()
        {
            LogActivity.ReportInfo(String.Format("BackgroundJob - Abort requested on Job '{0}'", Name));
       
            lock (_threads)
            {
                foreach (Thread t in _threads)
                {
                    if(t.ThreadState != ThreadState.Stopped) {
                        LogActivity.ReportInfo(String.Format("BackgroundJob - Aborting worker thread '{0}'", t.Name));
                        t.Abort();
                    }
                }
            }

            if (JobAborted != null)
                JobAborted(this, EventArgs.Empty);
            
            if (_mgrthread.ThreadState != ThreadState.Stopped)
            {
                LogActivity.ReportInfo(String.Format("BackgroundJob - Aborting Job '{0}'", Name));
                _mgrthread.Abort();
            }
        }

        public string Name
        {
            get { return _mgrthread.Name; }
            set { _mgrthread.Name = value; }
        }

        public bool ThreadsActive
        {
            get
            {
                lock (_threads)
                {
                    foreach (Thread th in this.Threads)
                    {
                        // Only Stopped ends the check, so Unstarted threads count as active: one
                        // Unstarted and one Stopped thread give true, and an empty list gives
                        // false.
                        if (th.ThreadState != ThreadState.Stopped)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// An unknown id throws KeyNotFoundException rather than returning null.
        /// </summary>
        public ManualResetEvent GetResetEvent(string resetEventId)
        {
            lock (_resetEvents)
            {
                if (_resetEvents.ContainsKey(resetEventId))
                    return _resetEvents[resetEventId];
                else
                    throw new KeyNotFoundException(string.Format("Reset event with id '{0}' not defined",resetEventId));
            }
        }

        /// <summary>
        /// Registers a new unsignaled event under resetEventId and queues the wrapped callback,
        /// returning the event StartJobsAndWait will wait on; a repeated id throws
        /// ArgumentException and queues nothing.
        /// </summary>
        public ManualResetEvent QueueWorkItem(string resetEventId, WaitCallback workMethod)
        {
            if (!_resetEvents.ContainsKey(resetEventId))
            {
                // Wraps the caller's callback so each pooled thread takes the event id as its name
                // and stands in Threads while it runs the work with a null state; it leaves the
                // list when the work returns, so Abort never reaches a pool thread reused elsewhere.
                WaitCallback workmethod = (object state) =>
                {
                    Thread.CurrentThread.Name = (String)state;
                    lock (_threads)
                        _threads.Add(Thread.CurrentThread);
                    LogActivity.ReportInfo(String.Format("BackgroundJob - Executing Job '{0}'", Thread.CurrentThread.Name));
                    workMethod(null);
                    lock (_threads)
                        _threads.Remove(Thread.CurrentThread);
                };

                ManualResetEvent mre = new ManualResetEvent(false);
                lock (_resetEvents)
                    _resetEvents.Add(resetEventId, mre);

                LogActivity.ReportInfo(String.Format("BackgroundJob - Queueing Job '{0}'", resetEventId));
                // The event is added before the item is queued, so the work can look it up as soon
                // as it runs.
                ThreadPool.QueueUserWorkItem(workmethod, resetEventId);
                return mre;
            }
            else
                throw new ArgumentException(string.Format("Reset event with id '{0}' already defined",resetEventId));
        }

        void StartJobsAndWait()
        {
            // With no queued items it starts and joins the listed threads; once any item is queued
            // it waits only on the events, so threads added to the list are then neither started
            // nor joined.
            if (_resetEvents.Count == 0)
            {
                StartJobs();
                WaitForThreads();
            }
            else
            {
                ManualResetEvent[] handles = new ManualResetEvent[_resetEvents.Count];
                _resetEvents.Values.CopyTo(handles, 0);

                // Blocks the manager until every event is set; nothing in this class sets them,
                // and WaitAll accepts at most 64 handles.
                WaitHandle.WaitAll(handles);
            }
        }

        /// <summary>
        /// Each thread must still be Unstarted, since Start on a running or finished thread throws
        /// ThreadStateException.
        /// </summary>
        void StartJobs()
        {
            foreach (Thread thrd in _threads)
            {
                thrd.Start();
            }
        }

        void WaitForThreads()
        {
            foreach (Thread t in this.Threads)
            {
                // Every started thread is joined, whether it is running, sleeping or blocked at
                // that moment.
                if ((t.ThreadState & ThreadState.Unstarted) == 0)
                    t.Join();
            }
        }
        /// <summary>
        /// Starting a second time throws ThreadStateException.
        /// </summary>
        public void Start()
        {
            _mgrthread.Start();
        }
    }
}
