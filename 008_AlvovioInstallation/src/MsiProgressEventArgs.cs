using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// Progress of one Windows Installer operation, in percent.
    /// </summary>
    public class MsiProgressEventArgs : EventArgs
    {
        private readonly double _percentComplete;

        public MsiProgressEventArgs(double percentComplete)
        {
            _percentComplete = percentComplete;
        }

        public double PercentComplete
        {
            get { return _percentComplete; }
        }
    }
}
