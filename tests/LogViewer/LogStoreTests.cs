/*
 * Tests the log viewer's store over an in-memory log, covering insertion, filters, stable sorting
 * and trimming a full store. It also feeds the store through LogMonitor, by importing a folder or
 * by watching a file as it grows. Log files are tab-separated lines from Line, written to a
 * per-instance temp folder. The monitor's asynchronous work is awaited by polling with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Brareza.LogViewer.Constructs;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Monitoring;
using Brareza.LogViewer.Transform;
using Xunit;

namespace Alvovio.Tests.LogViewer
{
    /// <summary>The viewer's store, monitor and settings are static: its tests run one at a time.</summary>
    [CollectionDefinition("LogViewer", DisableParallelization = true)]
    public class LogViewerCollection { }

    /// <summary>
    /// Joins the non-parallel collection, because the monitor and settings are static.
    /// </summary>
    [Collection("LogViewer")]
    public class LogStoreTests
    {
        /// <summary>
        /// A new unique folder per test-class instance, so files from one test never appear in
        /// another's import or watch.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "logviewer-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Timestamps differ only in the seconds field and carry a +01:00 offset. Fields run
        /// timestamp, priority, source, three fixed fields, thread id and message, and each line
        /// ends in a newline.
        /// </summary>
        private static string Line(int second, int priority, string source, int tid, string message) =>
            $"2026-12-14T09:15:{second:00}.000+01:00\t{priority}\t{source}\tModule\tAeXSvc\t1712\t{tid}\t{message}\n";

        /// <summary>
        /// The monitor is given no store in these tests. Entries reach the store created here,
        /// which each test disposes with using.
        /// </summary>
        private static LogDataStoreTransform NewStore() => new LogDataStoreTransform(new MemoryDataStoreLog());

        /// <summary>
        /// Descriptions in the store's current filtered and sorted order.
        /// </summary>
        private static List<string> Messages(LogDataStoreTransform store) =>
            store.RetrieveRange(0, store.Count).Select(d => d.Description).ToList();

        internal static void WaitFor(Func<bool> condition, Func<string> state = null)
        {
            // Polls up to 100 times at 200 ms, about 20 seconds. It then checks once more, so a
            // late success still passes and a timeout reports state.
            for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(200);
            Assert.True(condition(), "timed out " + state?.Invoke());
        }

        [Fact]
        public void ImportingAFolderShowsTheEntriesOfAllItsLogFilesInDateOrder()
        {
            // Entries at 1 and 5 seconds with a continuation line, mixed with b.log's comment line
            // and entries at 3 and 7 seconds. The .txt file is not imported.
            File.WriteAllText(Path.Combine(_dir, "a.log"), Line(1, 4, "S", 1, "first") + Line(5, 1, "S", 1, "third") +
                "   continued\n");
            File.WriteAllText(Path.Combine(_dir, "b.log"), "# comment\n" + Line(3, 2, "S", 1, "second") + Line(7, 8, "S", 1, "fourth"));
            File.WriteAllText(Path.Combine(_dir, "other.txt"), Line(2, 4, "S", 1, "not a log file"));
            using (var store = NewStore())
            {
                LogMonitor.ImportFilesAndFolders(new[] { _dir });
                WaitFor(() => !LogMonitor.IsImporting);

                // Files are merged by timestamp, and the indented continuation line is joined to
                // the previous message with a newline.
                Assert.Equal(new[] { "first", "second", "third\n   continued", "fourth" }, Messages(store));
                var third = store.Retrieve(2);
                // Priority 1 maps to the Errors value of PriorityFilter.
                Assert.Equal((int)PriorityFilter.Errors, third.Priority);
                Assert.Equal(new DateTimeOffset(2026, 12, 14, 9, 15, 5, TimeSpan.FromHours(1)), third.Date);
                Assert.Equal(2, store.DataHashToIndex(third.DataHash));
            }
        }

        [Fact]
        public void PriorityAndQuickFiltersSelectTheMatchingEntries()
        {
            using (var store = NewStore())
            {
                store.Insert(new[]
                {
                    new LogData { Priority = 1, Description = "alpha beta", Source = "src" },
                    new LogData { Priority = 1, Description = "alpha gamma", Source = "src" },
                    new LogData { Priority = 4, Description = "Alpha info", Source = "src" },
                    new LogData { Priority = 2, Description = "delta", Source = "ALPHA server" },
                }.Select(d => { d.DataHash = Guid.NewGuid(); return d; }).ToList());

                store.Filters = new LogFilterPair(LogFilter.String2FindFilters("+alpha -beta", false), null);
                // Matching ignores case and also looks at Source. "delta" is kept because its
                // source contains ALPHA, while "-beta" drops "alpha beta".
                Assert.Equal(new[] { "alpha gamma", "Alpha info", "delta" }, Messages(store));

                store.PriorityFilter = PriorityFilter.All & ~PriorityFilter.Informational;
                // Clearing Informational removes the priority-4 entry.
                Assert.Equal(new[] { "alpha gamma", "delta" }, Messages(store));

                // a term in quotes keeps its space; a repeated quick filter is not added twice
                store.Filters = new LogFilterPair(LogFilter.String2FindFilters("+\"alpha gamma\"", false), null);
                Assert.Equal(new[] { "alpha gamma" }, Messages(store));
                // SetFilters returns true when the exclusion is added and false for a repeat.
                Assert.True(store.SetFilters("gamma", EFilterMode.Exclude));
                Assert.False(store.SetFilters("gamma", EFilterMode.Exclude));
                Assert.Empty(Messages(store));

                store.Filters = new LogFilterPair(null, null);
                Assert.Null(store.Filters);
                // With no find filters Filters reads as null. Count is 3 because the priority
                // filter still hides the priority-4 entry.
                Assert.Equal(3, store.Count);
            }
        }

        [Fact]
        public void SortingByThreadIdKeepsTheOrderOfEqualThreads()
        {
            using (var store = NewStore())
            {
                store.Insert(new[] { (9, "a"), (3, "b"), (9, "c"), (1, "d") }
                    .Select((t, i) => new LogData { Priority = 4, ThreadId = t.Item1, Description = t.Item2, Date = DateTimeOffset.Now.AddSeconds(i), DataHash = Guid.NewGuid() })
                    .ToList());

                Assert.True(store.SetSort(LogSortType.Tid, ListSortDirection.Ascending));
                // Thread ids 9, 3, 9, 1 sort ascending as 1, 3, 9, 9. The two 9s keep insertion
                // order: a before c.
                Assert.Equal(new[] { "d", "b", "a", "c" }, Messages(store));
                Assert.False(store.SetSort(LogSortType.Tid, ListSortDirection.Ascending));

                store.SetSort(LogSortType.Tid, ListSortDirection.Descending);
                // Descending does not reverse equal keys; a still precedes c.
                Assert.Equal(new[] { "a", "c", "b", "d" }, Messages(store));

                // entries arriving later take their place in the sort
                store.Insert(new[] { new LogData { Priority = 4, ThreadId = 5, Description = "e", DataHash = Guid.NewGuid() } });
                // The late entry with thread 5 slots between the 9s and the 3.
                Assert.Equal(new[] { "a", "c", "e", "b", "d" }, Messages(store));
            }
        }

        [Fact]
        public void AFullStoreDropsItsOldestTenthAndKeepsTheNewest()
        {
            // MaxCount 10 makes the next insert overflow the store.
            var memory = new MemoryDataStoreLog { MaxCount = 10 };
            using (var store = new LogDataStoreTransform(memory))
            {
                var start = DateTimeOffset.Now;
                // inserted newest first, so the store has to sort by date to find the oldest
                store.Insert(Enumerable.Range(0, 10).Select(i => new LogData { Priority = 4, Date = start.AddSeconds(-i), Description = "old" + i, DataHash = Guid.NewGuid() }).ToList());
                var newest = new LogData { Priority = 4, Date = start.AddSeconds(1), Description = "new", DataHash = Guid.NewGuid() };
                store.Insert(new[] { newest });

                // With 11 entries, a tenth of 10 (one entry) is dropped, the oldest, old9 at start
                // minus 9 seconds, and the count returns to 10.
                Assert.Equal(10, memory.Count);
                Assert.DoesNotContain("old9", Messages(store));
                Assert.Equal("new", Messages(store).Last());
                Assert.Same(newest, memory.Retrieve(newest.DataHash));
                // The newest entry sits at index 9 in the backing log.
                Assert.Equal(9, memory.DataHashToIndex(newest.DataHash));
            }
        }

        [Fact]
        public void AWatchedFileGrowingByTwoLinesAddsTwoEntries()
        {
            var file = Path.Combine(_dir, "live.log");
            File.WriteAllText(file, Line(1, 4, "S", 1, "existing"));
            using (var store = NewStore())
            {
                // A 50 ms poll lets the monitor look at the file several times during the 300 ms
                // pause.
                LogMonitor.PollInterval = 50;
                LogMonitor.Start(new[] { _dir });
                try
                {
                    WaitFor(() => store.Count == 1);
                    // The live file shows up in WatchList.
                    Assert.Equal(new[] { file }, LogMonitor.WatchList.Get(true, false));

                    // the second line is still being written when the monitor looks
                    File.AppendAllText(file, Line(2, 1, "S", 1, "appended one") + Line(3, 2, "S", 1, "appended").TrimEnd('\n'));
                    Thread.Sleep(300);
                    File.AppendAllText(file, " two\n");
                    WaitFor(() => store.Count == 3);
                    // The extra wait gives any wrongly split fourth entry time to appear before
                    // the exact check.
                    Thread.Sleep(200);
                    Assert.Equal(new[] { "existing", "appended one", "appended two" }, Messages(store));
                }
                finally
                {
                    // Stopped in finally because the monitor is static and would keep polling into
                    // later tests.
                    LogMonitor.Stop();
                }
            }
        }
    }
}
