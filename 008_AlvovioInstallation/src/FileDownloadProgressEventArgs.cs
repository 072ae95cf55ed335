/*
 * Carries one progress report to download event handlers. The four values are fixed in the
 * constructor and only read back, so a handler cannot change what other handlers see.
 */
using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// Progress of a download pass: bytes so far out of all bytes, the time left and the rate.
    /// </summary>
    public class FileDownloadProgressEventArgs : EventArgs
    {
        private readonly long _downloadedBytes;
        private readonly long _totalBytes;
        private readonly TimeSpan _timeRemaining;
        private readonly long _bytesPerSecond;

        /// <summary>
        /// No check ties the values together: DownloadedBytes is not kept within TotalBytes, and a
        /// TotalBytes of 0 breaks a percentage such as 512 of 2048 = 25%.
        /// </summary>
        public FileDownloadProgressEventArgs(long downloadedBytes, long totalBytes, TimeSpan timeRemaining, long bytesPerSecond)
        {
            _downloadedBytes = downloadedBytes;
            _totalBytes = totalBytes;
            _timeRemaining = timeRemaining;
            _bytesPerSecond = bytesPerSecond;
        }

        public long DownloadedBytes
        {
            get { return _downloadedBytes; }
        }

        public long TotalBytes
        {
            get { return _totalBytes; }
        }

        public TimeSpan TimeRemaining
        {
            get { return _timeRemaining; }
        }

        public long BytesPerSecond
        {
            get { return _bytesPerSecond; }
        }
    }
}
