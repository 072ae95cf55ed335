/*
 * Tests of the static EventLog facade against a RecordingEventLog that the constructor installs as
 * EventLog.Logger and Dispose removes. xUnit creates a new instance for each test, so each test
 * starts with an empty Calls list. The Collection attribute keeps these tests from running
 * alongside other tests that set the same static logger. The tests cover plain forwarding, how
 * AeXReportEvent maps severities to calls, and the log entries ItemHelper.ImportClassNodes writes
 * for class elements it rejects.
 */
using System;
using System.Xml;
using Brareza.Diagnostics.Logging;
using Brareza.Database;
using Brareza.NS.ItemManagement;
using Xunit;

namespace Alvovio.Tests.BrarezaCommon
{
    [Collection("Brareza.EventLog")]
    public class EventLogTests : IDisposable
    {
        private readonly RecordingEventLog _log = new RecordingEventLog();

        public EventLogTests() => EventLog.Logger = _log;

        public void Dispose() => EventLog.Logger = null;

        [Fact]
        public void FacadeForwardsToTheLoggerSet()
        {
            // The recorder's IsProfile value is read back through EventLog.IsProfile, so
            // properties forward to the logger as well as calls.
            _log.IsProfile = true;
            EventLog.ReportInfo("collected", "StatCollector");
            EventLog.ReportVerbose("tick");
            EventLog.ReportException(EventLog.SEVERITY_WARNING, "signing failed", "XML", new InvalidOperationException());
            EventLog.ReportDeadlock(new DeadlockRetryArgs(2, null), "retrying", "Db");

            Assert.True(EventLog.IsProfile);
            Assert.False(EventLog.IsDeadlock);
            // ReportVerbose without a category leaves an empty category before the colon.
            // SEVERITY_WARNING shows as [2]. The deadlock entry ends with the RetryCount of 2.
            Assert.Equal(new[] { "Info StatCollector: collected", "Verbose : tick",
                "Exception[2] XML: signing failed | InvalidOperationException", "Deadlock Db: retrying 2" }, _log.Calls);
        }

        [Fact]
        public void AeXReportEventMapsSeveritiesAndSendsTheRestToProfile()
        {
            // 1, 2, 4 and 8 are expected to map to Error, Warning, Info and Verbose. Both 16 and
            // 3, which is not one of those single values, are expected to go to Profile.
            foreach (int severity in new[] { 1, 2, 4, 8, 16, 3 })
                EventLog.AeXReportEvent(severity, "cat", "m" + severity);

            Assert.Equal(new[] { "Error cat: m1", "Warning cat: m2", "Info cat: m4", "Verbose cat: m8",
                "Profile cat: m16", "Profile cat: m3" }, _log.Calls);
        }

        [Fact]
        public void ClassImportSkipsAndLogsInvalidClassesBeforeAnyDatabaseWork()
        {
            var doc = new XmlDocument();
            // The first class element has no assembly attribute, the second has a guid that cannot
            // be parsed, and the third is complete but carries a GUID the type is not expected to
            // match.
            doc.LoadXml("<classes>" +
                "<class guid='0b1a4c5e-0000-0000-0000-000000000001' type='Brareza.Common.Escaping'/>" +
                "<class guid='not a guid' assembly='Brareza.Common' type='Brareza.Common.Escaping'/>" +
                "<class guid='0b1a4c5e-0000-0000-0000-000000000002' assembly='Brareza.Common' type='Brareza.Common.Escaping' replicable='false'/>" +
                "</classes>");

            ItemHelper.ImportClassNodes(doc.DocumentElement.ChildNodes);

            // Exactly one entry per element, so each rejected element is logged once and the
            // import goes on to the next.
            Assert.Equal(3, _log.Calls.Count);
            Assert.StartsWith("Warning ImportHelper: The specified class element is invalid", _log.Calls[0]);
            Assert.StartsWith("Exception[1] PlatformInterface.ItemHelper: Failed to register item class:\n<class guid=\"not a guid\"", _log.Calls[1]);
            Assert.EndsWith("| FormatException", _log.Calls[1]);
            // autoConfigure checks the type's GUID against the one given, before opening the database
            Assert.StartsWith("Exception[1] PlatformInterface.ItemHelper: Failed to register item class:\n class=0b1a4c5e-0000-0000-0000-000000000002", _log.Calls[2]);
            Assert.EndsWith("| AeXException", _log.Calls[2]);

            // A null node list is logged as an error and then thrown, so this is the fourth entry
            // after the three above.
            Assert.Throws<ArgumentNullException>(() => ItemHelper.ImportClassNodes(null));
            Assert.Equal("Error PlatformInterface.ItemHelper: The specified nodes parameter is null", _log.Calls[3]);
        }
    }
}
