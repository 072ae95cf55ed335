/*
 * Carries package progress reports as two EventArgs payloads, one counted in bytes and one counted
 * in items. Each class copies its constructor arguments into properties with private setters, so
 * handlers that receive the arguments cannot change the values.
 */
using System;

namespace Alvovio.Installation.Managers
{
    public class PackageByteProgressEventArgs : EventArgs
    {
        /// <summary>
        /// The parameter order differs from the order of the properties. totalBytes comes second,
        /// right after bytesProcessed, so callers must pass the totals in that position.
        /// </summary>
        public PackageByteProgressEventArgs(long bytesProcessed, long totalBytes, TimeSpan timeRemaining, long processRate)
        {
            BytesProcessed = bytesProcessed;
            TimeRemaining = timeRemaining;
            ProcessRate = processRate;
            TotalBytes = totalBytes;
        }

        public long BytesProcessed
        {
            get;
            private set;
        }

        public long TotalBytes
        {
            get;
            private set;
        }

        public TimeSpan TimeRemaining
        {
            get;
            private set;
        }

        public long ProcessRate
        {
            get;
            private set;
        }
    }

    public class PackageItemProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Progress is not computed from CurrentItem and TotalItems. The caller supplies all three
        /// values separately.
        /// </summary>
        public PackageItemProgressEventArgs(string overallMessage, int currentItem, int totalItems, int progress, string message)
        {
            OverallMessage = overallMessage;
            CurrentItem = currentItem;
            TotalItems = totalItems;
            Progress = progress;
            Message = message;
        }

        public string OverallMessage
        {
            get;
            private set;
        }

        public int CurrentItem
        {
            get;
            private set;
        }

        public int TotalItems
        {
            get;
            private set;
        }

        public int Progress
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }
    }
}
