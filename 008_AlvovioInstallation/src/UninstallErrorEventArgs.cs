using System;
using Alvovio.Installation.InstallClasses;

namespace Alvovio.Installation
{
    /// <summary>
    /// An uninstall that failed, with the message to show and the Windows Installer error.
    /// </summary>
    public class UninstallErrorEventArgs : EventArgs
    {
        private readonly string _message;
        private readonly MSIInterop.WindowsInstallerError _error;

        public UninstallErrorEventArgs(string message, MSIInterop.WindowsInstallerError error)
        {
            _message = message;
            _error = error;
        }

        public string Message
        {
            get { return _message; }
        }

        public MSIInterop.WindowsInstallerError Error
        {
            get { return _error; }
        }
    }
}
