using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// The end of a configuration task; Exception is null when it succeeded.
    /// </summary>
    public class CompletedEventArgs : EventArgs
    {
        private readonly Exception _exception;

        public CompletedEventArgs(Exception exception)
        {
            _exception = exception;
        }

        public Exception Exception
        {
            get { return _exception; }
        }
    }
}
