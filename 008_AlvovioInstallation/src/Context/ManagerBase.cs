using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Alvovio.Installation.PlatformInterface;
using System.Windows;
using Alvovio.Installation.Logging;
using System.Reflection;

namespace Alvovio.Installation.Context
{
	/// <summary>
	/// The base class for all managers.  This class provides the task
	/// state management.
	/// </summary>
	[Serializable]
	public abstract class ManagerBase<T> : IThreadManager
	{
		/// <summary>
		/// Task states are keyed by the enum member's ToString, so two members with the same name
		/// would share one entry.
		/// </summary>
		SimContext _context;
		Dictionary<string, ManagerTaskState> _tasks;

		/// <summary>
		/// Return the state of a thread based on it's enumerated value.
		/// </summary>
		public ManagerTaskState State(T task)
		{
			// Throws KeyNotFoundException for a task never initialized or set, for example when T
			// is not an enum.
			return _tasks[task.ToString()];
		}

		/// <summary>
		/// Constructor for the manager base class
		/// </summary>
		public ManagerBase(SimContext context)
		{
			LogActivity.ReportInfo(string.Format("Creating Manager of Type '{0}'", this.GetType().ToString()));
			_tasks = new Dictionary<string, ManagerTaskState>();
			_context = context;

            // Every enum member starts as NeedsToRun before any derived constructor body runs.
            InitializeTasks();
		}
        private void InitializeTasks()
        {
            try
            {
                // Throws ArgumentException when T is not an enum; it is caught below and the
                // dictionary stays empty, leaving State to throw until SetTaskState adds entries.
                Array tasks = Enum.GetValues(typeof(T));
                foreach (Object task in tasks)
                {
                    if (!_tasks.ContainsKey(task.ToString()))
                    {
                        _tasks.Add(task.ToString(), ManagerTaskState.NeedsToRun);
                        LogActivity.ReportInfo(string.Format("Manager task {0} initializing with value " + ManagerTaskState.NeedsToRun.ToString(), task.ToString()));
                    }
                }
            }
            catch (Exception ex) 
            {
                LogActivity.ReportException("Manager implemented with task type other than enum.  Initialize not supported.", ex); 
            }
        }
        /// <summary>
        /// Aborts every running thread held in a non-public instance
        /// field of this manager.
        /// 
        /// We use this method when user cancels an install and the UI
        /// thread is preparing to close.
        /// </summary>
        public void AbortRunningThreads()
        {
            // Only non-public instance fields declared on the runtime type are scanned; private
            // Thread fields of intermediate base classes are not returned by GetFields, and fields
            // typed as a Thread subclass or object are skipped.
            FieldInfo[] feilds = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo feild in feilds)
            {
                if (feild.FieldType == typeof(Thread))
                {
                    Object fieldValue = feild.GetValue(this);
                    if (fieldValue != null) 
                    {
                        Thread thread = (Thread)fieldValue;						 
                        // Threads that have not started or are already aborting are still passed
                        // to Abort; only Stopped ones are skipped.
                        if (thread.ThreadState != ThreadState.Stopped)
                        {
                            LogActivity.ReportInfo(string.Format(
                                "Terminating {0} thread: id {1} ('{2}')",
                                this.GetType().Name, thread.ManagedThreadId, feild.Name));

                            try 
                            {
                                // Abort raises ThreadAbortException inside the worker, so it may
                                // stop partway through a step; failures are logged and the loop
                                // goes on with the remaining fields.
                                thread.Abort();
                            }
                            catch (Exception ex) 
                            {
                                LogActivity.ReportException(string.Format(
                                   "Failed to terminate {0} thread: id {1} ('{2}')",
                                   this.GetType().Name, thread.ManagedThreadId, feild.Name), ex); 
                            }
                        }
                    }
                }
            }
        }
		/// <summary>
		/// Reset the state of a task to allow it to run again.
		/// </summary>
		public void ResetTaskState(T task)
		{
			SetTaskState(task, ManagerTaskState.NeedsToRun);
		}

		/// <summary>
		/// Returns the SimContext for the current session.
		/// </summary>
		public SimContext Context
		{
			get { return _context; }
		}
		
		/// <summary>
		/// The method that actually sets the task state for a given task.
		/// </summary>
		/// <param name="task"></param>
		/// <param name="state"></param>
		protected void SetTaskState(T task, ManagerTaskState state)
		{
			// Adds a task not yet known instead of throwing, so states can be set even when
			// initialization added nothing.
			if (!_tasks.ContainsKey(task.ToString()))
			{
				_tasks.Add(task.ToString(), state);
				return;
			}
			_tasks[task.ToString()] = state;
		}

	}
}
