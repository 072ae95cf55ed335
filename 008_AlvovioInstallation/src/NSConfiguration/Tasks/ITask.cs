using System;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    /// <summary>
    /// One step of the NS configuration: Start begins it, StatusChanged reports its progress and
    /// Completed reports its end exactly once, with the error when it failed.
    /// </summary>
    public interface ITask
    {
        string TaskDescription { get; }

        event EventHandler<CompletedEventArgs> Completed;

        event EventHandler<StatusChangedEventArgs> StatusChanged;

        void Start();
    }
}
