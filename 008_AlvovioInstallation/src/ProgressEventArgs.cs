using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// To provide the percentage value and 
    /// the status information for progress bar control.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// to provide the progress status values.
        /// </summary>
        protected double percent_Complete;
        /// <summary>
        /// To provide the status information to the progress bar control.
        /// </summary>
        protected string msg;

        /// <summary>
        /// Returns the percent status value for progress bar control.
        /// </summary>
        public double PercentComplete
        {
            get
            {
                return percent_Complete;
            }
        }

        /// <summary>
        /// Returns the message information of the sent status.
        /// </summary>
        public string Message
        {
            get
            {
                return msg;
            }
        }

        /// <summary>
        /// Constructor initalizing the progress bar  with the new status values.
        /// </summary>
        /// <param name="percentComplete">
        /// Status value in percentage.
        /// </param>
        /// <param name="message">
        /// Message of the current progress status.
        /// </param>
        public ProgressEventArgs(double percentComplete, string message)
        {
            // The value is stored as given, with no clamping to 0–100.
            percent_Complete = percentComplete;
            msg = message;
        }
    }
}
