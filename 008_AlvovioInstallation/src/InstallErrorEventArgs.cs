using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// An install that failed or was cancelled, with the message to show.
    /// </summary>
    public class InstallErrorEventArgs : EventArgs
    {
        private readonly string _message;

        public InstallErrorEventArgs(string message)
        {
            _message = message;
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
