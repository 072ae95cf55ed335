using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// Progress of an install: the overall step, the component being processed out of all of
    /// them, its percentage and the component's own message (its name).
    /// </summary>
    public class InstallProgressEventArgs : EventArgs
    {
        private readonly string _overallMessage;
        private readonly int _currentComponent;
        private readonly int _totalComponents;
        private readonly double _percentComplete;
        private readonly string _message;

        public InstallProgressEventArgs(string overallMessage, int currentComponent, int totalComponents, double percentComplete, string message)
        {
            _overallMessage = overallMessage;
            _currentComponent = currentComponent;
            _totalComponents = totalComponents;
            _percentComplete = percentComplete;
            _message = message;
        }

        public string OverallMessage
        {
            get { return _overallMessage; }
        }

        public int CurrentComponent
        {
            get { return _currentComponent; }
        }

        public int TotalComponents
        {
            get { return _totalComponents; }
        }

        public double PercentComplete
        {
            get { return _percentComplete; }
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
