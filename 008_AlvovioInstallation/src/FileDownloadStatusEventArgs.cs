/*
 * Reports how the transfer of a single file ended. The constructor fixes the status together with
 * the source and destination it refers to, and the properties only read them back.
 */
using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// The outcome of downloading one file from its source to its destination.
    /// </summary>
    public class FileDownloadStatusEventArgs : EventArgs
    {
        private readonly FileDownloadResult _status;
        private readonly Uri _source;
        private readonly Uri _destination;

        /// <summary>
        /// Neither Uri is checked, so either may be null.
        /// </summary>
        public FileDownloadStatusEventArgs(FileDownloadResult status, Uri source, Uri destination)
        {
            _status = status;
            _source = source;
            _destination = destination;
        }

        public FileDownloadResult Status
        {
            get { return _status; }
        }

        public Uri Source
        {
            get { return _source; }
        }

        public Uri Destination
        {
            get { return _destination; }
        }
    }
}
