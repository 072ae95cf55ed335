/*
 * Defines the xUnit collection that the EventLog tests join, and an IEventLog that turns each call
 * into one string. Tests in one collection do not run in parallel with each other. Tests can then
 * compare the whole sequence of calls as a list of strings.
 */
using System;
using System.Collections.Generic;
using Alvovio.Installation.PlatformInterface.Logging;
using Brareza.Database;
using Xunit;

namespace Alvovio.Tests.BrarezaCommon
{
    /// <summary>
    /// Tests that set the static EventLog.Logger run one at a time in this collection.
    /// </summary>
    [CollectionDefinition("Brareza.EventLog")]
    public class EventLogCollection
    {
    }

    /// <summary>
    /// A logger that records each call as "Kind[severity] category: message | exception type".
    /// </summary>
    internal sealed class RecordingEventLog : IEventLog
    {
        /// <summary>
        /// Entries are appended in call order and never cleared, so each test relies on getting a
        /// fresh instance.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Plain settable flags let a test choose what EventLog.IsProfile and EventLog.IsDeadlock
        /// report.
        /// </summary>
        public bool IsProfile { get; set; }
        public bool IsDeadlock { get; set; }

        /// <summary>
        /// Example: kind "Exception", message "signing failed", category "XML", an
        /// InvalidOperationException and severity 2 give "Exception[2] XML: signing failed |
        /// InvalidOperationException". A severity of 0 prints no brackets, and a null category
        /// prints as empty.
        /// </summary>
        private void Add(string kind, string message, string category = null, Exception ex = null, int severity = 0) =>
            Calls.Add(kind + (severity != 0 ? "[" + severity + "]" : "") + " " + category + ": " + message + (ex != null ? " | " + ex.GetType().Name : ""));

        public void ReportError(string m, string c) => Add("Error", m, c);
        public void ReportError(string m) => Add("Error", m);
        public void ReportException(string m, Exception e) => Add("Exception", m, null, e);
        public void ReportException(string m, string c, Exception e) => Add("Exception", m, c, e);
        public void ReportException(int s, string m, Exception e) => Add("Exception", m, null, e, s);
        public void ReportException(int s, string m, string c, Exception e) => Add("Exception", m, c, e, s);
        public void ReportWarning(string m, string c) => Add("Warning", m, c);
        public void ReportWarning(string m, Exception e) => Add("Warning", m, null, e);
        public void ReportWarning(string m) => Add("Warning", m);
        public void ReportProfile(string m, string c) => Add("Profile", m, c);
        public void ReportProfile(string m) => Add("Profile", m);
        public void ReportVerbose(string m, string c) => Add("Verbose", m, c);
        public void ReportVerbose(string m) => Add("Verbose", m);
        public void ReportInfo(string m, string c) => Add("Info", m, c);
        public void ReportInfo(string m) => Add("Info", m);
        /// <summary>
        /// RetryCount is appended to the message: a count of 2 with "retrying" and category "Db"
        /// gives "Deadlock Db: retrying 2".
        /// </summary>
        public void ReportDeadlock(DeadlockRetryArgs re, string m, string c) => Add("Deadlock", m + " " + re.RetryCount, c);
    }
}
