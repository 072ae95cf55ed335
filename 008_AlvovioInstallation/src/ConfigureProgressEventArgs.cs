using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// Progress of the NS configuration: the current task's description, its number and the
    /// number of tasks, and the overall percentage.
    /// </summary>
    public class ConfigureProgressEventArgs : EventArgs
    {
        private readonly string _message;
        private readonly int _currentTask;
        private readonly int _totalTasks;
        private readonly double _percentComplete;

        public ConfigureProgressEventArgs(string message, int currentTask, int totalTasks, double percentComplete)
        {
            _message = message;
            _currentTask = currentTask;
            _totalTasks = totalTasks;
            _percentComplete = percentComplete;
        }

        public string Message
        {
            get { return _message; }
        }

        public int CurrentTask
        {
            get { return _currentTask; }
        }

        public int TotalTasks
        {
            get { return _totalTasks; }
        }

        public double PercentComplete
        {
            get { return _percentComplete; }
        }
    }
}
