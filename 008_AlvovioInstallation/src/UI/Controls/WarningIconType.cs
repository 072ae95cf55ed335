using System;

namespace Alvovio.Installation.UI.Controls
{
    /// <summary>
    /// Type enumeration for the warning icon.
    /// </summary>
    public enum WarningIconType
    {
        /// <summary>
        /// Warning is 0 and is the default icon.
        /// </summary>
        Warning, 
        Information,
        Error,
        Info = Information,
        Warning16 = Warning,
        Error16 = Error,
        Blocking = Error,
        NonBlocking = Warning
    }
}
