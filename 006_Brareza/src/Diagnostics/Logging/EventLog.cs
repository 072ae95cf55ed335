using System;
using System.Runtime;
using Alvovio.Installation.PlatformInterface.Logging;
using Brareza.Database;
using System.Runtime.CompilerServices;

namespace Brareza.Diagnostics.Logging
{
    /// <summary>
    /// Provide EventLog as a set of static methods forwarding to a global managed logger 
    /// within current context domain.
    /// </summary>
    public class EventLog
    {
        /// <summary>
        /// Severity values are single bits, so they can be combined into masks.
        /// </summary>
        public static readonly int SEVERITY_ERROR = 1;
        public static readonly int SEVERITY_WARNING = 2;
        public static readonly int SEVERITY_INFORMATION = 4;
        public static readonly int SEVERITY_TRACE = 8;
        public static readonly int SEVERITY_PROFILE = 16;

        /// <summary>
        /// A fixed identifier for deadlock reports; it is not one of the severity bits above.
        /// </summary>
        public static readonly int DBDeadlockReporting = 528;

        /// <summary>
        /// Every severity is currently considered loggable.
        /// </summary>
        public static bool IsLoggableSeverity(int severity)
        {
            return true;
        }

        /// <summary>
        /// Must be assigned before any Report method or property is used; every member calls it
        /// directly and throws NullReferenceException while it is null.
        /// </summary>
        public static IEventLog Logger = null;

        /// <summary>
        /// Report and error with the given string and with the specific category
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="category">Equavilient with the thread name</param>
        public static void ReportError(string strMessage, string category)
        {
            Logger.ReportError(strMessage, category);
        }

        /// <summary>
        /// Report and error with the given string and with the specific category
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        public static void ReportError(string strMessage)
        {
            Logger.ReportError(strMessage);
        }

        /// <summary>
        /// Report an exception
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="exception">Any unexpected exception</param>
        public static void ReportException(string strMessage, System.Exception exception)
        {
            Logger.ReportException(strMessage, exception);
        }

        /// <summary>
        /// Report an exception
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="category">Equavilient with the thread name</param>
        /// <param name="exception">Any unexpected exception</param>
        public static void ReportException(string strMessage, string category, System.Exception exception)
        {
            Logger.ReportException(strMessage, category, exception);
        }

        /// <summary>
        /// Report an exception
        /// </summary>
        /// <param name="severity">The severity to drop the message (<see cref="SEVERITY_ERROR"/>...)</param>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="exception">Any unexpected exception</param>
        public static void ReportException(int severity, string strMessage, System.Exception exception)
        {
            Logger.ReportException(severity, strMessage, exception);
        }

        /// <summary>
        /// Report an exception
        /// </summary>
        /// <param name="severity">The severity to drop the message (<see cref="SEVERITY_ERROR"/>...)</param>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="category">Equavilient with the thread name</param>
        /// <param name="exception">Any unexpected exception</param>
        public static void ReportException(int severity, string strMessage, string category, System.Exception exception)
        {
            Logger.ReportException(severity, strMessage, category, exception);
        }

        /// <summary>
        /// Report a warning
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="category">Equavilient with the thread name</param>
        public static void ReportWarning(string strMessage, string category)
        {
            Logger.ReportWarning(strMessage, category);
        }

        /// <summary>
        /// Report a warning with an exception
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="ex">The exception we're got</param>
        public static void ReportWarning(string strMessage, System.Exception ex)
        {
            Logger.ReportWarning(strMessage, ex);
        }

        /// <summary>
        /// Report a warning
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        public static void ReportWarning(string strMessage)
        {
            Logger.ReportWarning(strMessage);
        }

        /// <summary>
        /// Report a profiling message
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="category">Equavilient with the thread name</param>
        public static void ReportProfile(string strMessage, string category)
        {
            Logger.ReportProfile(strMessage, category);
        }

        /// <summary>
        /// Report a profiling message
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        public static void ReportProfile(string strMessage)
        {
            Logger.ReportProfile(strMessage);
        }

        /// <summary>
        /// Report the verbose messages
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="category">Equavilient with the thread name</param>
        public static void ReportVerbose(string strMessage, string category)
        {
            Logger.ReportVerbose(strMessage, category);
        }

        /// <summary>
        /// Report the verbose messages
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        public static void ReportVerbose(string strMessage)
        {
            Logger.ReportVerbose(strMessage);
        }

        /// <summary>
        /// Report the information message in a generic mode
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        /// <param name="category">Equavilient with the thread name</param>
        public static void ReportInfo(string strMessage, string category)
        {
            Logger.ReportInfo(strMessage, category);
        }

        /// <summary>
        /// Report the information message in a generic mode
        /// </summary>
        /// <param name="strMessage">The message we want to drop to the logger</param>
        public static void ReportInfo(string strMessage)
        {
            Logger.ReportInfo(strMessage);
        }

        /// <param name="re">done with the query was executed</param>
        /// <param name="message">If you dont want to pass a message in, you could pass null</param>
        /// <param name="category">the name of this thread routine</param>
        public static void ReportDeadlock(DeadlockRetryArgs re, string message, string category)
        {
            Logger.ReportDeadlock(re, message, category);
        }

        #region Wrapper
        /// <summary>
        /// Maps the numeric severities 1, 2, 4 and 8 to the matching report. Any other value,
        /// including 16 and combined masks such as 3, goes to ReportProfile.
        /// </summary>
        public static void AeXReportEvent(int severity, string category, string message)
        {
            // The literals here must match the SEVERITY_ constants above; changing one without the
            // other sends messages to the wrong level.
            switch (severity)
            {
                case 1: ReportError(message, category); break; 
                case 2: ReportWarning(message, category); break;
                case 4: ReportInfo(message, category); break;
                case 8: ReportVerbose(message, category); break;
                default: ReportProfile(message, category); break;
            }
        }
        #endregion Wrapper

        /// <summary>
        /// Checks if we're current in profie mode.
        /// </summary>
        public static bool IsProfile
        {
            // Forwards to Logger, so this also throws while no logger is set.
            get
            {
                return Logger.IsProfile;
            }
        }

        /// <summary>
        /// Checks if we're current in deadlock mode.
        /// </summary>
        public static bool IsDeadlock
        {
            get
            {
                return Logger.IsDeadlock;
            }
        }
    }
}
