using System;
using Brareza.Database;

namespace Alvovio.Installation.PlatformInterface.Logging
{
    /// <summary>
    /// The logger behind Brareza.Diagnostics.Logging.EventLog; a program sets its own as
    /// EventLog.Logger at its start.
    /// </summary>
    public interface IEventLog
    {
        void ReportError(string strMessage, string category);
        void ReportError(string strMessage);
        void ReportException(string strMessage, Exception exception);
        void ReportException(string strMessage, string category, Exception exception);
        void ReportException(int severity, string strMessage, Exception exception);
        void ReportException(int severity, string strMessage, string category, Exception exception);
        void ReportWarning(string strMessage, string category);
        void ReportWarning(string strMessage, Exception ex);
        void ReportWarning(string strMessage);
        void ReportProfile(string strMessage, string category);
        void ReportProfile(string strMessage);
        void ReportVerbose(string strMessage, string category);
        void ReportVerbose(string strMessage);
        void ReportInfo(string strMessage, string category);
        void ReportInfo(string strMessage);
        void ReportDeadlock(DeadlockRetryArgs re, string message, string category);

        /// <summary>
        /// Whether profile messages are wanted.
        /// </summary>
        bool IsProfile { get; }

        /// <summary>
        /// Whether deadlock reports are wanted.
        /// </summary>
        bool IsDeadlock { get; }
    }
}
