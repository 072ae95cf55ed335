using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// Progress of the hash validation of the downloaded files, in percent.
    /// </summary>
    public class FileValidationProgressEventArgs : EventArgs
    {
        private readonly double _percentComplete;

        public FileValidationProgressEventArgs(double percentComplete)
        {
            _percentComplete = percentComplete;
        }

        public double PercentComplete
        {
            get { return _percentComplete; }
        }
    }
}
