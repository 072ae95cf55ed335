using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Alvovio.Installation.Logging
{
    /// <summary>
    /// The installer's log: every report is appended, with its time and severity, to one file per
    /// day in the "SIM Logs" folder under the temp folder (the folder the support package collects).
    /// </summary>
    public static class LogActivity
    {
        #region Severities

        /// <summary>
        /// Single bits, the same values as Brareza's EventLog, so the two can be mapped one to one.
        /// </summary>
        public const int SEVERITY_ERROR = 1;
        public const int SEVERITY_WARNING = 2;
        public const int SEVERITY_INFORMATION = 4;
        public const int SEVERITY_TRACE = 8;
        public const int SEVERITY_PROFILE = 16;

        #endregion

        #region Fields

        private static readonly object _lock = new object();
        private static string _logFile;

        #endregion

        #region Properties

        /// <summary>
        /// The file reports go to: %TEMP%\SIM Logs\SIM_yyyyMMdd.log, fixed at the first report.
        /// </summary>
        public static string LogFile
        {
            get
            {
                if (_logFile == null)
                {
                    string folder = Path.Combine(Path.GetTempPath(), "SIM Logs");
                    _logFile = Path.Combine(folder, "SIM_" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");
                }
                return _logFile;
            }
        }

        #endregion

        #region Report Methods

        public static void ReportInfo(string message)
        {
            Report(SEVERITY_INFORMATION, message, null, null);
        }

        public static void ReportInfo(string message, string category)
        {
            Report(SEVERITY_INFORMATION, message, category, null);
        }

        public static void ReportWarning(string message)
        {
            Report(SEVERITY_WARNING, message, null, null);
        }

        public static void ReportWarning(string message, string category)
        {
            Report(SEVERITY_WARNING, message, category, null);
        }

        public static void ReportError(string message)
        {
            Report(SEVERITY_ERROR, message, null, null);
        }

        public static void ReportError(string message, string category)
        {
            Report(SEVERITY_ERROR, message, category, null);
        }

        public static void ReportVerbose(string message)
        {
            Report(SEVERITY_TRACE, message, null, null);
        }

        public static void ReportVerbose(string message, string category)
        {
            Report(SEVERITY_TRACE, message, category, null);
        }

        public static void ReportProfile(string message)
        {
            Report(SEVERITY_PROFILE, message, null, null);
        }

        public static void ReportException(string message, Exception exception)
        {
            Report(SEVERITY_ERROR, message, null, exception);
        }

        public static void ReportException(int severity, string message, Exception exception)
        {
            Report(severity, message, null, exception);
        }

        #endregion

        #region Private Methods

        private static string SeverityName(int severity)
        {
            switch (severity)
            {
                case SEVERITY_ERROR: return "Error";
                case SEVERITY_WARNING: return "Warning";
                case SEVERITY_TRACE: return "Trace";
                case SEVERITY_PROFILE: return "Profile";
                default: return "Information";
            }
        }

        /// <summary>
        /// One line per report: time, severity, thread, category, message; an exception follows on
        /// the next lines. A log that cannot be written never stops the installer. (Also used by
        /// LogActivityEventLog, which passes the category of every report.)
        /// </summary>
        internal static void Report(int severity, string message, string category, Exception exception)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}",
                DateTime.Now, SeverityName(severity), Thread.CurrentThread.ManagedThreadId, category ?? string.Empty, message);
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        #endregion
    }
}
