/*
 * Unit tests for helpers in the Brareza libraries: string and list escaping, deadlock retry
 * back-off, collection helpers and disposal. Each test calls the library directly and asserts on
 * returned values or thrown exceptions. One test changes the static ProfilingPerformance shutdown
 * state from a second thread, so it must restore that state in a finally block. Otherwise later
 * tests would start in a shut-down process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brareza.Common;
using Brareza.Common.Collections.Generic;
using Brareza.Database;
using Brareza.LogViewer.Framework;
using Brareza.Profiling.Support;
using Brareza.Profiling.Threading;
using Xunit;

namespace Alvovio.Tests.BrarezaCommon
{
    public class EscapingTests
    {
        [Fact]
        public void EscapeDoublesQuotesForSqlOnly()
        {
            // For SQL each single quote is doubled. The test also expects Html mode to pass null
            // through as null but to throw ArgumentException for any real input.
            Assert.Equal("O''Brien''s", Escaping.Escape("O'Brien's", EscapeFor.Sql));
            Assert.Null(Escaping.Escape(null, EscapeFor.Html));
            Assert.Throws<ArgumentException>(() => Escaping.Escape("<b>", EscapeFor.Html));
        }

        [Fact]
        public void ListsWithSeparatorsAndBackslashesRoundTrip()
        {
            // The items cover the separator, trailing backslashes and an empty string, which are
            // the cases an encoding without escaping would lose.
            var items = new[] { @"a|b", @"c:\dir\", "", "plain" };
            string encoded = Escaping.EncodeList(items);

            // Traced: "a|b" becomes a\|b, "c:\dir\" becomes c:\\dir\\, and "" adds nothing between
            // two separators. Joining them with "|" gives a\|b|c:\\dir\\||plain.
            Assert.Equal(@"a\|b|c:\\dir\\||plain", encoded);
            Assert.Equal(items, Escaping.DecodeList(encoded));
            // a single empty item encodes to a lone backslash, no items to nothing
            Assert.Equal(new[] { "" }, Escaping.DecodeList(Escaping.EncodeList(new string[] { null })));
            Assert.Empty(Escaping.DecodeList(Escaping.EncodeList(new string[0])));
        }
    }

    public class DeadlockRetryArgsTests
    {
        [Fact]
        public void AdviceGrowsWithRetriesAndIsCapped()
        {
            // The test accepts retries × delay plus up to 49 ms extra: 3 × 100 gives 300 to 349.
            int advice = new DeadlockRetryArgs(3, null).AdviceSleepBeforeRetry(100);
            Assert.InRange(advice, 300, 349);
            // 1000 × 100 would be 100000, but the test expects 30000 to 30049, so large products
            // are cut to 30000 ms.
            Assert.InRange(new DeadlockRetryArgs(1000, null).AdviceSleepBeforeRetry(100), 30000, 30049);
            Assert.InRange(new DeadlockRetryArgs(2, null).AdviceSleepBeforeRetry(-1), 200, 249); // default delay 100
            // 2 × 50000 would be 100000 and the cap above is 30000, yet the test expects 50000 to
            // 50049, so the cap does not pull the result below the given delay.
            Assert.InRange(new DeadlockRetryArgs(2, null).AdviceSleepBeforeRetry(50000), 50000, 50049);
        }

        [Fact]
        public void SleepBeforeRetryEndsEarlyOnShutdownAndCountsTheTimeSlept()
        {
            var args = new DeadlockRetryArgs(1000, null);
            var started = DateTime.UtcNow;
            // With 1000 retries the advised sleep is about 30 s. The other thread raises the
            // shutdown flag after 200 ms, and SleepBeforeRetry is expected to stop then and throw.
            var shutdown = new Thread(() => { Thread.Sleep(200); ProfilingPerformance.IsShuttingDown = true; });
            shutdown.Start();
            try
            {
                Assert.Throws<ProfilingShutdownException>(() => args.SleepBeforeRetry(100, true));
            }
            finally
            {
                // Join comes before the reset so the other thread cannot set the flag again after
                // it has been cleared. Both the flag and the event are static and shared with
                // other tests.
                shutdown.Join();
                ProfilingPerformance.IsShuttingDown = false;
                ProfilingPerformance.ShutdownEvent.Reset();
            }
            // Ten seconds is far below the 30 s sleep, so passing here shows the sleep was cut
            // short.
            Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(10));
            // SleptRetrying counts the time actually slept before the interruption. The 150 ms
            // bound leaves slack below the 200 ms the other thread waits.
            Assert.True(args.SleptRetrying >= TimeSpan.FromMilliseconds(150));

            // at the retry limit there is no sleep
            var last = new DeadlockRetryArgs(3, 3, null);
            last.SleepBeforeRetry(100, true);
            Assert.Equal(TimeSpan.Zero, last.SleptRetrying);
        }
    }

    public class CollectionTests
    {
        [Fact]
        public void NullableDictionaryDropsNullValuesAndReadsMissingKeysAsNull()
        {
            // Assigning null removes the key instead of storing a null, and reading a missing key
            // gives null rather than throwing.
            var d = new NullableDictionary<string, string>();
            d["a"] = null;
            Assert.Empty(d);
            d["a"] = "x";
            d["a"] = null;
            Assert.Empty(d);
            Assert.Null(d["missing"]);
            Assert.Throws<ArgumentNullException>(() => d[null]);
        }

        [Fact]
        public void SetsListsAndEmptyCollections()
        {
            var g = Guid.NewGuid();
            // Set drops the second copy of the same GUID, so one item remains. GuidCollection
            // keeps both copies, so its count is 2.
            var set = new Set<Guid>(4) { g, g };
            Assert.Single(set);
            var guids = new GuidCollection(2) { g, g };
            Assert.Equal(2, guids.Count);

            // Instance is one shared object per element type, not a new empty array on each read.
            Assert.Same(EmptyArray<int>.Instance, EmptyArray<int>.Instance);
            Assert.Empty(EmptyArray<int>.Instance);
            Assert.Throws<NotSupportedException>(() => EmptyList<string>.Instance.Add("x"));

            // A collection gives its count, 2. The Select projection over the same two items gives
            // the fallback -1.
            Assert.Equal(2, CountOps.PeekCount(guids, -1));
            Assert.Equal(-1, CountOps.PeekCount(guids.Select(x => x), -1));
        }

        [Fact]
        public void SafeDisposeClearsTheReferenceEvenWhenDisposeFails()
        {
            var failing = new Failing();
            // The InvalidOperationException from Dispose does not escape. SafeDispose returns null
            // and also clears the variable passed by ref.
            Assert.Null(SafeOps.SafeDispose(ref failing));
            Assert.Null(failing);
        }

        private sealed class Failing : IDisposable
        {
            public void Dispose() => throw new InvalidOperationException();
        }
    }
}
