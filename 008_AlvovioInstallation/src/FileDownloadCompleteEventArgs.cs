using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// The end of a download pass: the bytes downloaded, the time it took and the average rate.
    /// </summary>
    public class FileDownloadCompleteEventArgs : EventArgs
    {
        private readonly long _downloadedBytes;
        private readonly TimeSpan _downloadTime;
        private readonly long _averageBytesPerSecond;

        public FileDownloadCompleteEventArgs(long downloadedBytes, TimeSpan downloadTime, long averageBytesPerSecond)
        {
            _downloadedBytes = downloadedBytes;
            _downloadTime = downloadTime;
            _averageBytesPerSecond = averageBytesPerSecond;
        }

        public long DownloadedBytes
        {
            get { return _downloadedBytes; }
        }

        public TimeSpan DownloadTime
        {
            get { return _downloadTime; }
        }

        public long AverageBytesPerSecond
        {
            get { return _averageBytesPerSecond; }
        }
    }
}
