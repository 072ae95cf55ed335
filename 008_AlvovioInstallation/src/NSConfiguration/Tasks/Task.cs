using System;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    /// <summary>
    /// Base of the configuration tasks: raises Completed and StatusChanged for what derived tasks
    /// report.
    /// </summary>
    public abstract class Task : ITask
    {
        public abstract string TaskDescription { get; }

        public event EventHandler<CompletedEventArgs> Completed;

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public virtual void Start()
        {
        }

        /// <summary>
        /// Reports the end of the task; error is null when it succeeded.
        /// </summary>
        protected void OnCompleted(Exception error)
        {
            EventHandler<CompletedEventArgs> handler = Completed;
            if (handler != null)
                handler(this, new CompletedEventArgs(error));
        }

        /// <summary>
        /// Reports progress in percent with a message.
        /// </summary>
        protected void OnStatusChanged(double progress, string message)
        {
            EventHandler<StatusChangedEventArgs> handler = StatusChanged;
            if (handler != null)
                handler(this, new StatusChangedEventArgs(progress, message));
        }
    }
}
