using Brareza.NS.ItemManagement;
using EventLog = Brareza.Diagnostics.Logging.EventLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Alvovio.Telemetry
{
    /// <summary>
    /// Extends Event Log functionality
    /// </summary>
    static internal class Logger
    {
        /// <summary>
        /// The lock is taken only in the static constructor, where the type initializer already
        /// runs once, so it adds no protection to later reads of the map.
        /// </summary>
        private static ReaderWriterLock locker = new ReaderWriterLock();
        private static System.Collections.Generic.SortedList<Category, Int32> m_categoryToSeverityMap;

        static Logger()
        {
            try
            {
                locker.AcquireWriterLock(-1);
                m_categoryToSeverityMap = new SortedList<Category, int>();
                // Every Category member must have an entry here; ReportInternal indexes the map
                // directly and a missing key throws, which its catch then swallows, so the message
                // is lost.
                m_categoryToSeverityMap.Add(Category.Error, EventLog.SEVERITY_ERROR);
                m_categoryToSeverityMap.Add(Category.Information, EventLog.SEVERITY_INFORMATION);
                m_categoryToSeverityMap.Add(Category.Profile, EventLog.SEVERITY_PROFILE);
                m_categoryToSeverityMap.Add(Category.Trace, EventLog.SEVERITY_TRACE);
                m_categoryToSeverityMap.Add(Category.Warning, EventLog.SEVERITY_WARNING);
            }
            finally
            {
                locker.ReleaseWriterLock();
            }
        }

        //public methods

        /// <summary>
        /// Logs exception to EventLog database table to be displayed in Reports->Diagnostics->Console Event Log.
        /// Also writes log entry to log file.
        /// </summary>
        /// <param name="message">Custom message to log with EventLog entry.</param>
        /// <param name="ex">Instance of Exception to log with EventLog entry.</param>
        public static void Report(String message, Exception ex)
        {
            // Frame depth 2 skips ReportInternal and this method; the frame it points at is read
            // but never used, as the caller name comes from GetCallerDetails.
            ReportInternal(Category.Trace, message, ex, 2);
        }

        /// <summary>
        /// Logs exception to EventLog database table to be displayed in Reports->Diagnostics->Console Event Log.
        /// Also writes log entry to log file.
        /// </summary>
        /// <param name="ex">Instance of Exception to log with EventLog entry.</param>
        public static void Report(Exception ex)
        {
            ReportInternal(Category.Trace, string.Empty, ex, 2);
        }

        /// <summary>
        /// Writes log entry to EventLog database table to be displayed in Reports->Diagnostics->Console Event Log.
        /// Also writes log entry to log file.
        /// </summary>
        /// <param name="category">Category of message to log.</param>
        /// <param name="message">Custom message to log with EventLog entry.</param>
        /// <param name="args">Arguments of formatted report message.</param>
        public static void Report(Category category, String message, params Object[] args)
        {
            // STACK_LEVEL + 1 accounts for this extra public wrapper, so the private overload and
            // ReportInternal add their own frame on top.
            Report(category, message, STACK_LEVEL + 1, args);
        }

        /// <summary>
        /// Writes log entry to EventLog database table to be displayed in Reports->Diagnostics->Console Event Log.
        /// Also writes log entry to log file.
        /// </summary>
        /// <param name="message">Formatted message to log with EventLog entry.</param>
        /// <param name="args">Arguments of formatted report message.</param>
        public static void Error(String message, params Object[] args)
        {
            Report(Category.Error, message, STACK_LEVEL + 1, args);
        }

        /// <summary>
        /// Writes log entry to EventLog database table to be displayed in Reports->Diagnostics->Console Event Log.
        /// Also writes log entry to log file.
        /// </summary>
        /// <param name="message">Formatted message to log with EventLog entry.</param>
        /// <param name="args">Arguments of formatted report message.</param>
        public static void Warning(String message, params Object[] args)
        {
            Report(Category.Warning, message, STACK_LEVEL + 1, args);
        }

        /// <summary>
        /// Writes log entry to EventLog database table to be displayed in Reports->Diagnostics->Console Event Log.
        /// Also writes log entry to log file.
        /// </summary>
        /// <param name="message">Formatted message to log with EventLog entry.</param>
        /// <param name="args">Arguments of formatted report message.</param>
        public static void Information(String message, params Object[] args)
        {
            Report(Category.Information, message, STACK_LEVEL + 1, args);
        }

        /// <summary>
        /// Writes log entry to log file. Does not write to EventLog database table which is viewable in Reports->Diagnostics->Console Event Log.
        /// </summary>
        /// <param name="message">Formatted message to log with EventLog entry.</param>
        /// <param name="args">Arguments of formatted report message.</param>
        public static void Trace(String message, params Object[] args)
        {
            Report(Category.Trace, message, STACK_LEVEL + 1, args);
        }

        public static void Profile(String message, params Object[] args)
        {
            Report(Category.Profile, message, STACK_LEVEL + 1, args);
        }

        //private methods

        private static void Report(Category category, String message, Int32 stackLevel, params Object[] args)
        {
            // Formatting runs only when arguments are given, so a message with literal braces and
            // no args is logged as is instead of throwing FormatException.
            if (args.Length > 0)
            {
                message = String.Format(message, args);
            }

            ReportInternal(category, message, null, stackLevel + 1);
        }

        private static void ReportInternal(Category category, String message, Exception ex, Int32 stackLevel)
        {
            try
            {
                MethodBase method = new StackTrace().GetFrame(stackLevel).GetMethod();
                // The prefix is built but not used. Category names must be at least three
                // characters, or Substring throws and the entry is dropped.
                String prefix = String.Format("[{0}] ", category.ToString().Substring(0, 3).ToUpper());
                String caller = GetCallerDetails();
                if (ex != null)
                {
                    //Message format: message + exception type + exception message;
                    // message can be empty - in such case just ignore it
                    message = String.Format("{0} {1}('{2}')", message, ex.GetType().Name, ex.Message);
                }
                Int32 severity = m_categoryToSeverityMap[category];

                if (ex != null)
                {
                    EventLog.ReportException(severity, message, ex);
                }
                else
                {
                    // The source reads "Telemetry: Class.Method" when a caller is found, or just
                    // "Telemetry" when the lookup failed.
                    EventLog.AeXReportEvent(severity, "Telemetry"+(String.IsNullOrEmpty(caller) ? String.Empty : ": " + caller), message);
                }

            }
            catch (Exception)
            {
            }
        }

        private static String GetCallerDetails()
        {
            try
            {
                StackFrame frame = null;
                int index = 0;
                // Frames are walked from the top until the first method not declared on Logger,
                // which is the external caller. Frame 0 is this method itself.
                do
                {
                    frame = new StackFrame(index);
                    index++;
                } while (frame != null && frame.GetMethod() != null && frame.GetMethod().ReflectedType.Name == typeof (Logger).Name);

                if (frame != null && frame.GetMethod() != null)
                {
                    return String.Format("{0}.{1}", frame.GetMethod().ReflectedType.Name, frame.GetMethod().Name);
                }
            }
            catch
            {
            }
            return String.Empty;
        }

        //statics

        const int STACK_LEVEL = 1;

        public enum Category
        {
            Error,
            Information,
            Profile,
            Trace,
            Warning
        }

    }
}
