/*
 * Routes every report of the platform library's event log into the installer's LogActivity log.
 * Each overload maps to exactly one LogActivity.Report call. The method name fixes the severity:
 * verbose becomes trace, and exceptions reported without a severity become errors. An overload
 * without a category or an exception passes null for it. No state is kept, so one instance serves
 * every caller.
 */
using System;
using System.Globalization;
using Alvovio.Installation.PlatformInterface.Logging;
using Brareza.Database;

namespace Alvovio.Installation.Logging
{
    /// <summary>
    /// Brareza's EventLog logger for the installer: every report of the platform library goes to
    /// the installer's log (LogActivity) with its severity and category. The installer's start
    /// assigns it to Brareza.Diagnostics.Logging.EventLog.Logger.
    /// </summary>
    public class LogActivityEventLog : IEventLog
    {
        /// <summary>
        /// The error overloads always use error severity, and the category, when given, is passed
        /// through unchanged.
        /// </summary>
        public void ReportError(string strMessage, string category)
        {
            LogActivity.Report(LogActivity.SEVERITY_ERROR, strMessage, category, null);
        }

        public void ReportError(string strMessage)
        {
            LogActivity.Report(LogActivity.SEVERITY_ERROR, strMessage, null, null);
        }

        public void ReportException(string strMessage, Exception exception)
        {
            LogActivity.Report(LogActivity.SEVERITY_ERROR, strMessage, null, exception);
        }

        public void ReportException(string strMessage, string category, Exception exception)
        {
            LogActivity.Report(LogActivity.SEVERITY_ERROR, strMessage, category, exception);
        }

        /// <summary>
        /// Only these two overloads let the caller choose the severity, which reaches LogActivity
        /// unchanged.
        /// </summary>
        public void ReportException(int severity, string strMessage, Exception exception)
        {
            LogActivity.Report(severity, strMessage, null, exception);
        }

        public void ReportException(int severity, string strMessage, string category, Exception exception)
        {
            LogActivity.Report(severity, strMessage, category, exception);
        }

        public void ReportWarning(string strMessage, string category)
        {
            LogActivity.Report(LogActivity.SEVERITY_WARNING, strMessage, category, null);
        }

        public void ReportWarning(string strMessage, Exception ex)
        {
            LogActivity.Report(LogActivity.SEVERITY_WARNING, strMessage, null, ex);
        }

        public void ReportWarning(string strMessage)
        {
            LogActivity.Report(LogActivity.SEVERITY_WARNING, strMessage, null, null);
        }

        public void ReportProfile(string strMessage, string category)
        {
            LogActivity.Report(LogActivity.SEVERITY_PROFILE, strMessage, category, null);
        }

        public void ReportProfile(string strMessage)
        {
            LogActivity.Report(LogActivity.SEVERITY_PROFILE, strMessage, null, null);
        }

        public void ReportVerbose(string strMessage, string category)
        {
            // Verbose reports are logged at trace severity, since LogActivity is given no separate
            // verbose level here.
            LogActivity.Report(LogActivity.SEVERITY_TRACE, strMessage, category, null);
        }

        public void ReportVerbose(string strMessage)
        {
            LogActivity.Report(LogActivity.SEVERITY_TRACE, strMessage, null, null);
        }

        public void ReportInfo(string strMessage, string category)
        {
            LogActivity.Report(LogActivity.SEVERITY_INFORMATION, strMessage, category, null);
        }

        public void ReportInfo(string strMessage)
        {
            LogActivity.Report(LogActivity.SEVERITY_INFORMATION, strMessage, null, null);
        }

        /// <summary>
        /// A deadlock being retried is logged as a warning with the retry count and its exception.
        /// </summary>
        public void ReportDeadlock(DeadlockRetryArgs re, string message, string category)
        {
            // The text is built with the invariant culture, so the counts read the same on any
            // system. For example, message "Updating rows" with RetryCount 2 and MaxRetries 5
            // gives "Updating rows (deadlock retry 2 of 5)". The deadlock's exception is attached
            // to the report.
            LogActivity.Report(LogActivity.SEVERITY_WARNING,
                string.Format(CultureInfo.InvariantCulture, "{0} (deadlock retry {1} of {2})", message, re.RetryCount, re.MaxRetries),
                category, re.Exception);
        }

        /// <summary>
        /// The installer's log keeps profile reports.
        /// </summary>
        public bool IsProfile
        {
            get { return true; }
        }

        /// <summary>
        /// The installer's log keeps deadlock reports.
        /// </summary>
        public bool IsDeadlock
        {
            get { return true; }
        }
    }
}
