using System;

namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// A Windows Installer call that failed: the message tells which call, Error holds the code
    /// msi.dll returned.
    /// </summary>
    [Serializable]
    public class MsiErrorException : Exception
    {
        public MsiErrorException(string message, MSIInterop.WindowsInstallerError error)
            : base(message)
        {
            Error = error;
        }

        public MSIInterop.WindowsInstallerError Error { get; private set; }

        /// <summary>
        /// The numeric return code, as msiexec.exe would report it.
        /// </summary>
        public int ErrorCode
        {
            get { return (int)Error; }
        }
    }
}
